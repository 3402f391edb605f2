/*
 * Exception that carries a DataResponseStatus together with its detail message, so a catcher can
 * read the failure status directly.
 */
using System;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models
{
    public class ResponseException : Exception
    {
        public DataResponseStatus Status { get; set; }

        public ResponseException(DataResponseStatus status, string details) : base(details)
        {
            Status = status;
        }
    }
}
