/*
 * Defines sealed exception types that add no fields or behaviour of their own. Each has one
 * constructor that passes a message and an inner exception unchanged to ServerException, which
 * passes them on to System.Exception. A handler can tell these failures apart only by catching a
 * specific type, or it can catch ServerException to handle all of them in one block. The hierarchy
 * is flat because none of these types derives from another, and the regions only group the
 * declarations without affecting any type.
 */
using System;
using TalroVel.CalreTo.Server.Exceptions;

namespace TalroVel.CalreTo.Server.Exceptions
{

#region Common Server Exceptions

/// <summary>
/// Thrown when the server recieved an unknown Method
/// </summary>
[Serializable]
public sealed class InvalidMethodException : ServerException
{
    /// <summary>
    /// This is the only constructor, so every throw site must supply both arguments. Passing null
    /// for innerException is accepted by Exception and leaves InnerException null.
    /// </summary>
    public InvalidMethodException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// Thrown when the server is unable to find the matching CustomerID
/// </summary>
[Serializable]
public sealed class CustomerIDNotFoundException : ServerException
{
    /// <summary>
    /// The message and cause pass through the base chain untouched, so Message and InnerException
    /// read back exactly what the throw site passed.
    /// </summary>
    public CustomerIDNotFoundException(string message,
                                       Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// Thrown when the customer is inactive 
/// </summary>
[Serializable]
public sealed class CustomerInactiveException : ServerException
{
    /// <summary>
    /// This type is sealed and derives directly from ServerException, so a catch for it never
    /// matches CustomerIDNotFoundException and the two are handled independently.
    /// </summary>
    public CustomerInactiveException(string message,
                                       Exception innerException)
        : base(message, innerException)
    {
    }
}


#endregion

#region Authentication Exceptions

/// <summary>
/// The Serializable mark is repeated on each type because SerializableAttribute is not inherited
/// from ServerException; without it here this type would not be serializable even though its base
/// is.
/// </summary>
[Serializable]
public sealed class AuthenticationFailedException : ServerException
{
    /// <summary>
    /// Wrapping the underlying failure as innerException keeps that failure's stack trace available
    /// to whoever catches this type.
    /// </summary>
    public AuthenticationFailedException(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// No field records who was refused or why, so anything a handler needs must go into the message
/// string.
/// </summary>
[Serializable]
public sealed class AuthenticationNonAdmin : ServerException
{
    public AuthenticationNonAdmin(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// This type is unrelated to the template, session, image, queue, group and privilege not-found
/// types below. A catch for one never matches another, and only ServerException matches them all.
/// </summary>
[Serializable]
public sealed class AuthEntityNotFoundException : ServerException
{
    public AuthEntityNotFoundException(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// A handler that must report which entity clashed can get that only from the message, because
/// nothing else is carried.
/// </summary>
[Serializable]
public sealed class AuthEntityAlreadyExistsException : ServerException
{
    public AuthEntityAlreadyExistsException(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// Like every type here it adds no members, so its type identity is the whole signal to a handler.
/// </summary>
[Serializable]
public sealed class ActiveDirectoryUserChangePasswordNotPermitted : ServerException
{
    public ActiveDirectoryUserChangePasswordNotPermitted(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// In one try statement, a catch for this type must come before any catch for ServerException,
/// because the compiler rejects a narrower clause placed after a broader one.
/// </summary>
[Serializable]
public sealed class PasswordExpiredException : ServerException
{
    public PasswordExpiredException(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// This type and PasswordExpiredException share no base except ServerException. Code reacting to
/// either must catch both separately or catch the base and test the type.
/// </summary>
[Serializable]
public sealed class UserMustChangePassword : ServerException
{
    public UserMustChangePassword(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// Because the type is sealed, a narrower password-history failure cannot be a subclass and would
/// have to be a new sibling under ServerException.
/// </summary>
[Serializable]
public sealed class PasswordMatchesPrevious : ServerException
{
    public PasswordMatchesPrevious(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// The message is the only place to say which password rule was not met.
/// </summary>
[Serializable]
public sealed class InadequatePasswordException : ServerException
{
    public InadequatePasswordException(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

#endregion

#region Template Exceptions

/// <summary>
/// The four template types are siblings with no template-specific base. A handler that wants every
/// template failure but no other server failure must list all four.
/// </summary>
[Serializable]
public sealed class TemplateStoreException : ServerException
{
    /// <summary>
    /// Any Exception can be passed as the cause, so a storage or I/O failure can be wrapped without
    /// conversion.
    /// </summary>
    public TemplateStoreException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class TemplateAlreadyExistsException : ServerException
{
    public TemplateAlreadyExistsException(string message,
                                          Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// Only the type distinguishes a failed read from a missing template (TemplateNotFoundException),
/// because both carry the same two values.
/// </summary>
[Serializable]
public sealed class TemplateRetrievalException : ServerException
{
    public TemplateRetrievalException(string message,
                                      Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class TemplateNotFoundException : ServerException
{
    public TemplateNotFoundException(string message,
                                     Exception innerException)
        : base(message, innerException)
    {
    }
}

#endregion

#region Session Exceptions

/// <summary>
/// Session store and retrieval failures differ only by type, so a log that records Message but not
/// the type name loses which one happened.
/// </summary>
[Serializable]
public sealed class SessionStoreException : ServerException
{
    public SessionStoreException(string message,
                                 Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// This type is unrelated to UserLockedException, so catching one does not catch the other.
/// </summary>
[Serializable]
public sealed class SessionLockedException : ServerException
{
    public SessionLockedException(string message,
                                 Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class SessionRetrievalException : ServerException
{
    public SessionRetrievalException(string message,
                                     Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class SessionNotFoundException : ServerException
{
    public SessionNotFoundException(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// Only the type separates this case from SessionNotFoundException, because the constructor
/// arguments are identical.
/// </summary>
[Serializable]
public sealed class SessionAlreadyConfirmedException : ServerException
{
    public SessionAlreadyConfirmedException(string message,
                                            Exception innerException)
        : base(message, innerException)
    {
    }
}

#endregion

#region Image Exceptions

/// <summary>
/// The three image types follow the same store, not-found and retrieval split as the template and
/// session types, each as a separate sealed class.
/// </summary>
[Serializable]
public sealed class ImageStoreException : ServerException
{
    public ImageStoreException(string message,
                               Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class ImageNotFoundException : ServerException
{
    public ImageNotFoundException(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class ImageRetrievalException : ServerException
{
    public ImageRetrievalException(string message,
                                   Exception innerException)
        : base(message, innerException)
    {
    }
}

#endregion

#region QueueExceptions

/// <summary>
/// The queue types cover addition, removal, update, listing and lookup. A handler wanting all queue
/// failures together has to name all five.
/// </summary>
[Serializable]
public sealed class QueueAdditionException : ServerException
{
    public QueueAdditionException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class QueueRemovalException : ServerException
{
    public QueueRemovalException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class QueueUpdateException : ServerException
{
    public QueueUpdateException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// Unlike its neighbours this type is named for listing rather than for one queue, but it is built
/// the same way from a message and a cause.
/// </summary>
[Serializable]
public sealed class GetQueuesException : ServerException
{
    public GetQueuesException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class QueueNotFoundException : ServerException
{
    public QueueNotFoundException(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}



#endregion

#region GroupExceptions
/// <summary>
/// This type is distinct from QueueNotFoundException and the other not-found types, so each lookup
/// failure must be caught by its own type or through ServerException.
/// </summary>
[Serializable]
public sealed class GroupNotFoundException : ServerException
{
    public GroupNotFoundException(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class GroupUpdateException : ServerException
{
    public GroupUpdateException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class GroupAdditionException : ServerException
{
    public GroupAdditionException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class GroupRemovalException : ServerException
{
    public GroupRemovalException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// Privilege and template membership changes on groups each get separate addition and removal
/// types, so a caller can react to one direction without catching the other.
/// </summary>
[Serializable]
public sealed class GroupPrivilegeAdditionException : ServerException
{
    public GroupPrivilegeAdditionException(string message,
                                           Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class GroupPrivilegeRemovalException : ServerException
{
    public GroupPrivilegeRemovalException(string message,
                                          Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class GroupTemplateAdditionException : ServerException
{
    public GroupTemplateAdditionException(string message,
                                          Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class GroupTemplateRemovalException : ServerException
{
    public GroupTemplateRemovalException(string message,
                                         Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// This type is unrelated to UserListByTemplateException. Code that lists both groups and users by
/// template needs a catch for each.
/// </summary>
[Serializable]
public sealed class GroupListByTemplateException : ServerException
{
    public GroupListByTemplateException(string message,
                                        Exception innerException)
        : base(message, innerException)
    {
    }
}


#endregion

#region UserExceptions

[Serializable]
public sealed class UserAdditionException : ServerException
{
    public UserAdditionException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class UserUpdateException : ServerException
{
    public UserUpdateException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class UserInactiveException : ServerException
{
    public UserInactiveException(string message,
                                    Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class UserLockedException : ServerException
{
    public UserLockedException(string message,
                                Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class UserListByTemplateException : ServerException
{
    public UserListByTemplateException(string message,
                                        Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// Its place in the user region has no effect on the compiled type, which derives from
/// ServerException exactly as the group types do.
/// </summary>
[Serializable]
public sealed class GroupUserAdditionException : ServerException
{
    public GroupUserAdditionException(string message,
                                        Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// This is paired with GroupUserAdditionException, and neither catches the other.
/// </summary>
[Serializable]
public sealed class GroupUserRemovalException : ServerException
{
    public GroupUserRemovalException(string message,
                                        Exception innerException)
        : base(message, innerException)
    {
    }
}


#endregion

#region PrivilegeExceptions
/// <summary>
/// Listing failures for privileges have their own type, separate from PrivilegeNotFoundException
/// for a single failed lookup.
/// </summary>
[Serializable]
public sealed class GetPrivilegesException : ServerException
{
    public GetPrivilegesException(string message,
                                  Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class PrivilegeNotFoundException : ServerException
{
    public PrivilegeNotFoundException(string message,
                                        Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// Privilege addition here is a separate type from GroupPrivilegeAdditionException, so a catch for
/// one does not cover adding a privilege to a group.
/// </summary>
[Serializable]
public sealed class PrivilegeAdditionException : ServerException
{
    public PrivilegeAdditionException(string message,
                                        Exception innerException)
        : base(message, innerException)
    {
    }
}

[Serializable]
public sealed class PrivilegeRemovalException : ServerException
{
    public PrivilegeRemovalException(string message,
                                        Exception innerException)
        : base(message, innerException)
    {
    }
}



#endregion

#region Related File Exceptions

/// <summary>
/// The two related-file types cover addition and deletion only. Any other related-file failure
/// raised through these types would have to reuse one of them or ServerException.
/// </summary>
[Serializable]
public sealed class RelatedFileAdditionException : ServerException
{
    public RelatedFileAdditionException(string message,
                                        Exception innerException)
        : base(message, innerException)
    {
    }   
}

[Serializable]
public sealed class RelatedFileDeletionException : ServerException
{
    /// <summary>
    /// Like every constructor in this file, the body is empty, and all state lives in the base
    /// Exception.
    /// </summary>
    public RelatedFileDeletionException(string message,
                                        Exception innerException)
        : base(message, innerException)
    {
    }   
}


#endregion
}
