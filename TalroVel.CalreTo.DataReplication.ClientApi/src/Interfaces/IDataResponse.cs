/*
 * Read-only record of one sync attempt: start and finish times, the server's last-modified date,
 * outcome status and details.
 */
using Newtonsoft.Json;
using System;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Interfaces
{
    public interface IDataResponse
    {
        DateTime StartedDate { get; }
        DateTime FinishedDate { get; }
        DateTime? LastModifiedDate { get; }

        DataResponseStatus Status { get; }
        string Details { get; }
    }    
}
