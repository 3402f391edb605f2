/*
 * Exception type that pairs a message with the exception that caused it.
 */
using System;

namespace TalroVel.MiForms.POD
{
	public class PODException : Exception
	{
		/// <summary>
		/// Only constructor, so callers must supply both values.
		/// </summary>
		public PODException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
