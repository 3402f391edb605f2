/*
 * A server exception that also carries a list of error message strings. The list starts empty, but
 * its setter can replace it, even with null.
 */
using System;
using System.Collections.Generic;
using TalroVel.CalreTo.DataReplication;

namespace TalroVel.CalreTo.Server.Exceptions {
	[Serializable]
	public sealed class MissingPropertiesException : ServerException {
		private List<string> _errorMessages = new List<string> ();

		public List<string> ErrorMessages {

			get {
				return _errorMessages;
			}
			set {
				_errorMessages = value;
			}
		}
		public MissingPropertiesException (string message, Exception innerException)
			: base (message, innerException) 
		{
		}
	}
}
