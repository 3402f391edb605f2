using System;
using System.Runtime.Serialization;

namespace TalroVel.MiForms.Server.Exceptions
{
	/// Top-Level General Server Exception (Serialized), can be extended.
	[Serializable()]
	public class ServerException : Exception
	{
		/// <summary>
		/// The only public constructor takes both a message and an inner exception, and every subclass
		/// passes both straight through, so no type here can be created from a message alone.
		/// Passing null for innerException leaves InnerException null. A null message makes Message
		/// fall back to the runtime's default text naming the type.
		/// </summary>
		public ServerException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected ServerException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown if a non executable method of the ILicenseServer is called server-side. The exception is used by the .NET Remoting engine to throw a RemoteMember exception on the client side that cannot be executed via .NET Remoting.
	[Serializable()]
	public class InvalidMethodException : ServerException
	{
		/// <summary>
		/// The Serializable attribute on this type and every other one here lets the exception be
		/// serialized and sent to the client. Any field later added to ServerException or a
		/// subclass has to be serializable too, or serializing the exception fails.
		/// </summary>
		public InvalidMethodException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected InvalidMethodException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Ticket Points to Not Existing Customer Exception
	[Serializable()]
	public class CustomerIDNotFoundException : ServerException
	{
		/// <summary>
		/// Like every type here, this adds no fields, so callers can tell the failures apart only
		/// by type. Every type derives directly from ServerException, so a single catch of
		/// ServerException handles them all. If that catch shares a try with catches for the
		/// subclasses it has to come last, because the compiler rejects a catch placed after one
		/// for its base type.
		/// </summary>
		public CustomerIDNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected CustomerIDNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Ticket Points to Inactive Customer Exception
	[Serializable()]
	public class CustomerInactiveException : ServerException
	{
		public CustomerInactiveException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected CustomerInactiveException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	// user authentication exceptions

	/// Authentication Failed (Invalid User, Password or User Inactive)
	[Serializable()]
	public class AuthenticationFailedException : ServerException
	{
		/// <summary>
		/// The password, lock and inactivity types below also derive from ServerException, not from
		/// this one. A catch for AuthenticationFailedException therefore does not see
		/// PasswordExpiredException, UserMustChangePassword, UserLockedException or
		/// UserInactiveException, which need their own clauses.
		/// </summary>
		public AuthenticationFailedException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected AuthenticationFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Non admin user requested an admin command that requires the user to be an admin
	[Serializable()]
	public class AuthenticationNonAdmin : ServerException
	{
		public AuthenticationNonAdmin(string message, Exception innerException ) : base(message, innerException )
		{}

		protected AuthenticationNonAdmin(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Authentication entity (user or group) not found
	[Serializable()]
	public class AuthEntityNotFoundException : ServerException
	{
		/// <summary>
		/// There is no shared base for the not-found types. A handler for a missing user or group
		/// has to catch this one and GroupNotFoundException separately.
		/// </summary>
		public AuthEntityNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected AuthEntityNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Authentication entity (user or group) already exists
	[Serializable()]
	public class AuthEntityAlreadyExistsException : ServerException
	{
		public AuthEntityAlreadyExistsException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected AuthEntityAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An Active Directory user changed his password, but changing AD user passwords is not permitted
	[Serializable()]
	public class ActiveDirectoryUserChangePasswordNotPermitted : ServerException
	{
		public ActiveDirectoryUserChangePasswordNotPermitted(string message, Exception innerException ) : base(message, innerException )
		{}

		protected ActiveDirectoryUserChangePasswordNotPermitted(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// The user can no longer logon because his password is expired
	[Serializable()]
	public class PasswordExpiredException : ServerException
	{
		public PasswordExpiredException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected PasswordExpiredException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// The user has must change password flag set
	[Serializable()]
	public class UserMustChangePassword : ServerException
	{
		public UserMustChangePassword(string message, Exception innerException ) : base(message, innerException )
		{}

		protected UserMustChangePassword(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// The user cannot change his password to a previous password
	[Serializable()]
	public class PasswordMatchesPrevious : ServerException
	{
		public PasswordMatchesPrevious(string message, Exception innerException ) : base(message, innerException )
		{}

		protected PasswordMatchesPrevious(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// The password is not adequate for example to small, not upper and lower case and digits mixture
	[Serializable()]
	public class InadequatePasswordException : ServerException
	{
		public InadequatePasswordException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected InadequatePasswordException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	// mticket exceptions

	/// Template (mticket) Storage Exception
	[Serializable()]
	public class TemplateStoreException : ServerException
	{
		/// <summary>
		/// Store, retrieval and not-found are sibling types. TemplateNotFoundException is not a
		/// TemplateRetrievalException, so catching the retrieval type alone lets a missing template
		/// through.
		/// </summary>
		public TemplateStoreException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected TemplateStoreException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when the ticket already exists
	[Serializable()]
	public class TemplateAlreadyExistsException : ServerException
	{
		public TemplateAlreadyExistsException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected TemplateAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Template (mticket) Retrieval Exception
	[Serializable()]
	public class TemplateRetrievalException : ServerException
	{
		public TemplateRetrievalException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected TemplateRetrievalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Template (mticket) Not Found Exception
	[Serializable()]
	public class TemplateNotFoundException : ServerException
	{
		public TemplateNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected TemplateNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Session (msessiondata) Storage Exception
	[Serializable()]
	public class SessionStoreException : ServerException
	{
		public SessionStoreException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected SessionStoreException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Session (msessiondata) Exception when no more lock is available (all ReadLocked and queueing requests timed out)
	[Serializable()]
	public class SessionLockedException : ServerException
	{
		/// <summary>
		/// This is separate from SessionStoreException and SessionRetrievalException. A caller can
		/// therefore treat an exhausted lock wait differently from a storage or read failure, and
		/// it only knows which one happened by catching this type.
		/// </summary>
		public SessionLockedException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected SessionLockedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Session (msessiondata) Retrieval Exception
	[Serializable()]
	public class SessionRetrievalException : ServerException
	{
		public SessionRetrievalException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected SessionRetrievalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Session (msessiondata) Not Found Exception
	[Serializable()]
	public class SessionNotFoundException : ServerException
	{
		/// <summary>
		/// As with templates, a missing session is not a SessionRetrievalException. Handlers for
		/// both cases need both clauses, and the same holds for ImageNotFoundException and
		/// ImageRetrievalException.
		/// </summary>
		public SessionNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected SessionNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Session (msessiondata) Already Confirmed Exception
	[Serializable()]
	public class SessionAlreadyConfirmedException : ServerException
	{
		public SessionAlreadyConfirmedException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected SessionAlreadyConfirmedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Image Store Exception
	[Serializable()]
	public class ImageStoreException : ServerException
	{
		public ImageStoreException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected ImageStoreException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Image Not Found Exception
	[Serializable()]
	public class ImageNotFoundException : ServerException
	{
		public ImageNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected ImageNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Image Retrieval Exception
	[Serializable()]
	public class ImageRetrievalException : ServerException
	{
		public ImageRetrievalException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected ImageRetrievalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Queue Addition Exception
	[Serializable()]
	public class QueueAdditionException : ServerException
	{
		public QueueAdditionException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected QueueAdditionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Queue Removal Exception
	[Serializable()]
	public class QueueRemovalException : ServerException
	{
		public QueueRemovalException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected QueueRemovalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Queue Update Exception
	[Serializable()]
	public class QueueUpdateException : ServerException
	{
		public QueueUpdateException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected QueueUpdateException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Queues Retrieval Exception
	[Serializable()]
	public class GetQueuesException : ServerException
	{
		public GetQueuesException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GetQueuesException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Queue Not Found Exception
	[Serializable()]
	public class QueueNotFoundException : ServerException
	{
		/// <summary>
		/// The queue types share nothing below ServerException. GetQueuesException covers fetching
		/// the list while QueueNotFoundException covers a single queue, so a caller that does both
		/// catches both.
		/// </summary>
		public QueueNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected QueueNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}


	/// An error occurred while retrieving the group, the group is not found or group file is invalid
	[Serializable()]
	public class GroupNotFoundException : ServerException
	{
		public GroupNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An error occurred while updating the group
	[Serializable()]
	public class GroupUpdateException : ServerException
	{
		public GroupUpdateException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupUpdateException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An error occurred while adding the group
	[Serializable()]
	public class GroupAdditionException : ServerException
	{
		public GroupAdditionException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupAdditionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An error occurred while deleting the group
	[Serializable()]
	public class GroupRemovalException : ServerException
	{
		public GroupRemovalException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupRemovalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An error occurred while adding the privilege to the group
	[Serializable()]
	public class GroupPrivilegeAdditionException : ServerException
	{
		/// <summary>
		/// The group types split by operation and by what is attached to the group: privileges
		/// here, smart forms and users further down, and applications near the end. A catch for
		/// GroupUpdateException catches none of them.
		/// </summary>
		public GroupPrivilegeAdditionException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupPrivilegeAdditionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An error occurred while removing the privilege from the group
	[Serializable()]
	public class GroupPrivilegeRemovalException : ServerException
	{
		public GroupPrivilegeRemovalException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupPrivilegeRemovalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An error occurred while adding the smart form to the group
	[Serializable()]
	public class GroupTemplateAdditionException : ServerException
	{
		public GroupTemplateAdditionException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupTemplateAdditionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An error occurred while removing the smart from from the group
	[Serializable()]
	public class GroupTemplateRemovalException : ServerException
	{
		public GroupTemplateRemovalException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupTemplateRemovalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Groups retrieval by smart form error
	[Serializable()]
	public class GroupListByTemplateException : ServerException
	{
		public GroupListByTemplateException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupListByTemplateException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An error occurred while adding the user
	[Serializable()]
	public class UserAdditionException : ServerException
	{
		public UserAdditionException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected UserAdditionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An error occurred while updating the user
	[Serializable()]
	public class UserUpdateException : ServerException
	{
		public UserUpdateException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected UserUpdateException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown if the user is set inactive after logon or if the user is inavtive upon logon
	[Serializable()]
	public class UserInactiveException : ServerException
	{
		public UserInactiveException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected UserInactiveException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown if the user is locked
	[Serializable()]
	public class UserLockedException : ServerException
	{
		public UserLockedException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected UserLockedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when there is a problem retrieving the list of users by smart form
	[Serializable()]
	public class UserListByTemplateException : ServerException
	{
		public UserListByTemplateException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected UserListByTemplateException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when there is a problem adding the user to the group
	[Serializable()]
	public class GroupUserAdditionException : ServerException
	{
		public GroupUserAdditionException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupUserAdditionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when there is a problem removing the user from the group
	[Serializable()]
	public class GroupUserRemovalException : ServerException
	{
		public GroupUserRemovalException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupUserRemovalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// An error occurred while retrieving the list of privileges
	[Serializable()]
	public class GetPrivilegesException : ServerException
	{
		public GetPrivilegesException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GetPrivilegesException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when privilege cannot be retrieved or assigned to the group or the user
	[Serializable()]
	public class PrivilegeNotFoundException : ServerException
	{
		/// <summary>
		/// This sits apart from GetPrivilegesException, PrivilegeAdditionException and
		/// PrivilegeRemovalException, so a failed lookup during an assignment surfaces as this type
		/// rather than as an addition error.
		/// </summary>
		public PrivilegeNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected PrivilegeNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when privilege cannot be added
	[Serializable()]
	public class PrivilegeAdditionException : ServerException
	{
		public PrivilegeAdditionException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected PrivilegeAdditionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when privilege cannot be removed
	[Serializable()]
	public class PrivilegeRemovalException : ServerException
	{
		public PrivilegeRemovalException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected PrivilegeRemovalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when a file cannot be stored
	[Serializable()]
	public class RelatedFileAdditionException : ServerException
	{
		public RelatedFileAdditionException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected RelatedFileAdditionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when a file cannot be deleted
	[Serializable()]
	public class RelatedFileDeletionException : ServerException
	{
		public RelatedFileDeletionException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected RelatedFileDeletionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when a group cannot be assigned to the application
	[Serializable()]
	public class GroupAppAdditionException : ServerException
	{
		public GroupAppAdditionException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupAppAdditionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown when a group cannot be removed from the application
	[Serializable()]
	public class GroupAppRemovalException : ServerException
	{
		public GroupAppRemovalException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected GroupAppRemovalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown data source not found or error accessing its configuration
	[Serializable()]
	public class DataSourceNotFoundException : ServerException
	{
		/// <summary>
		/// The data source, server map, data connection and script reference types each report both
		/// absence and a configuration access error under one type. The inner exception is the only
		/// place that can show which of the two occurred.
		/// </summary>
		public DataSourceNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected DataSourceNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown server map not found or error accessing its configuration
	[Serializable()]
	public class ServerMapNotFoundException : ServerException
	{
		public ServerMapNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected ServerMapNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown Data Connection not found or error accessing its configuration
	[Serializable()]
	public class DataConnectionNotFoundException : ServerException
	{
		public DataConnectionNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected DataConnectionNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// Exception is thrown business logic package not found or error accessing its configuration
	[Serializable()]
	public class ScriptReferenceNotFoundException : ServerException
	{
		public ScriptReferenceNotFoundException(string message, Exception innerException ) : base(message, innerException )
		{}

		protected ScriptReferenceNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}
}
