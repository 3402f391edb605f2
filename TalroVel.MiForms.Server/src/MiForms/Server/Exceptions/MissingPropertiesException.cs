/*
 * Exception carrying a list of error messages besides the usual message and inner exception; the
 * list starts empty and can be filled or replaced after construction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalroVel.MiForms.Server.Exceptions
{

	[Serializable()]
	public class MissingPropertiesException : ServerException
	{
		private List<string> _errorMessages = new List<string>();
		public List<string> ErrorMessages
		{
			get { return _errorMessages; }
			set { _errorMessages = value; }
		}

		public MissingPropertiesException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// ErrorMessages is not read here, so it starts as a new empty list.
		/// </summary>
		protected MissingPropertiesException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
