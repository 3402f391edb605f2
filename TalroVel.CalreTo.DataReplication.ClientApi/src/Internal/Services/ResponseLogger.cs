/*
 * Records one response outcome for a cache: it saves the record through db.Responses and inserts
 * the same object at index 0 of cache.Responses, so entries added here are ordered newest first.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System;
using System.Net;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    public class ResponseLogger
    {
        public Response LogResponse(MetaDataDb db, Cache cache, DataResponseStatus status, HttpStatusCode httpCode,
            DateTime date, DateTime syncDate, DateTime? lastModifiedDate, string details)
        {
            var res = new Response
            {
                ResourceId = cache.Id,
                Status = status,
                HttpCode = httpCode,
                Date = date,
                SyncDate = syncDate,
                LastModifiedDate = lastModifiedDate,
                Details = details,
            };
            db.Responses.Create(res);

            // Keeps the in-memory list in step with the store without reloading it from the
            // database.
            cache.Responses.Insert(0, res);

            return res;
        }
    }
}
