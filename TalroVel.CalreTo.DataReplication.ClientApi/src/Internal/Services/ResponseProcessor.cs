/*
 * Turns an HTTP response, or an exception thrown while making the request, into a
 * DataResponseStatus and passes it to ResponseLogger, whose result is the returned Response. For a
 * successful response, updaters are tried in the order given, and the first whose CanHandle
 * accepts the cache and content type writes the body. Other HTTP codes map directly to error
 * statuses. A 401 that carries X-Auth-Message is also handed to the authenticators.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    public class ResponseProcessor
    {
        private readonly IEnumerable<IResourceDataUpdater> Updaters;
        private readonly IEnumerable<IRequestAuthenticator> Authenticators;
        private readonly ResponseLogger ResponseLogger;

        public ResponseProcessor(IEnumerable<IResourceDataUpdater> updaters, IEnumerable<IRequestAuthenticator> authenticators, ResponseLogger responseLogger)
        {
            Updaters = updaters;
            Authenticators = authenticators;
            ResponseLogger = responseLogger;
        }

        public async Task<Response> ProcessResponse(MetaDataDb db, Cache cache, HttpResponseMessage web)
        {
            DataResponseStatus status;
            string message = null;

            // The request date comes from the server's Date header, falling back to the local
            // clock in UTC.
            DateTime requestDate = web.Headers.Date?.UtcDateTime ?? DateTime.UtcNow;

            DateTime syncDate;

            // X-Sync-Date, if present and parseable, sets the sync date; otherwise it equals the
            // request date. For example, with no such header and Date at 12:00 UTC, syncDate is
            // 12:00 UTC.
            if (web.Headers.Contains("X-Sync-Date") && DateTime.TryParse(web.Headers.GetValues("X-Sync-Date").First(), out syncDate))
                syncDate = syncDate.ToUniversalTime();
            else
                syncDate = requestDate;

            // Version date fallback chain: Last-Modified, then X-Sync-Date, then Date, then now.
            DateTime versionDate = web.Content.Headers.LastModified?.UtcDateTime ?? syncDate;

            if (web.IsSuccessStatusCode)
            {
                // Stays ErrorBadMessage if no updater accepts the content type, including when
                // Updaters is empty.
                status = DataResponseStatus.ErrorBadMessage;

                // A missing content type is passed to CanHandle as an empty string, not null.
                string contentType = web.Content.Headers.ContentType?.MediaType ?? "";

                foreach (var updater in Updaters)
                {
                    if (updater.CanHandle(cache, contentType))
                    {
                        try
                        {
                            // The content is disposed once the update finishes; the break below
                            // means at most one updater ever processes a response.
                            using (var content = web.Content)
                                status = await updater.Update(db, cache, contentType, content);

                            break;
                        }
                        catch (ResponseException ex)
                        {
                            // A ResponseException supplies its own status and message; any other
                            // exception becomes ErrorOther with the full exception text.
                            status = ex.Status;
                            message = ex.Message;
                            break;
                        }
                        catch (Exception ex)
                        {
                            status = DataResponseStatus.ErrorOther;
                            message = "Unexpected exception: " + ex;
                            break;
                        }
                    }
                }
            }
            else
            {
                if (web.StatusCode == HttpStatusCode.NotModified)
                {
                    status = DataResponseStatus.NotModified;
                }
                else if (web.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // A 401 with X-Auth-Message maps to ErrorAuthMethod and passes the request,
                    // response and cache to HandleErrorAuthMethod; without the header it is
                    // ErrorAuthRequired.
                    if (web.Headers.Contains("X-Auth-Message"))
                    {
                        status = DataResponseStatus.ErrorAuthMethod;
                        Authenticators.HandleErrorAuthMethod(db, web.RequestMessage, web, cache);
                    }
                    else
                    {
                        status = DataResponseStatus.ErrorAuthRequired;
                    }
                }
                else if (web.StatusCode == HttpStatusCode.Forbidden)
                {
                    status = DataResponseStatus.ErrorAuthFailed;
                }
                else if (web.StatusCode == HttpStatusCode.NotFound)
                {
                    status = DataResponseStatus.ErrorNotFound;
                }
                else
                {
                    // Any other failure code, such as 500, becomes ErrorRequestFailed.
                    status = DataResponseStatus.ErrorRequestFailed;
                }
            }

            return ResponseLogger.LogResponse(db, cache, status, web.StatusCode, requestDate, syncDate, versionDate, message);
        }

        public Response ProcessException(MetaDataDb db, Exception ex, Cache cache)
        {
            DataResponseStatus status;
            string message = null;
            DateTime requestDate = DateTime.UtcNow;
            DateTime syncDate = requestDate;

            // Handles a WebException thrown directly or wrapped one level deep; for example, a
            // wrapped NameResolutionFailure gives ErrorNotFound.
            if (ex is WebException || ex.InnerException is WebException)
            {
                WebException webEx = (ex is WebException ? (WebException)ex : (WebException)ex.InnerException);
                switch (webEx.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure: status = DataResponseStatus.ErrorNotFound; break;
                    case WebExceptionStatus.Timeout: status = DataResponseStatus.ErrorTimeout; break;
                    default: status = DataResponseStatus.ErrorRequestFailed; break;
                }
            }
            else if (ex is TaskCanceledException)
            {
                // A cancelled task is treated as a timeout.
                status = DataResponseStatus.ErrorTimeout;
            }
            else
            {
                status = DataResponseStatus.ErrorOther;
                message = ex.ToString();
            }

            // No HTTP response exists here, so status code 0 and no version date are logged, with
            // request and sync dates both set to now.
            return ResponseLogger.LogResponse(db, cache, status, 0, requestDate, syncDate, null, message);
        }
    }
}
