/*
 * Builds an HTTP GET for one cache entry and passes the outcome to ResponseProcessor.
 * PrepareRequest chooses the Accept and If-Modified-Since headers from the cache's data type and
 * pending last-modified date, adds a device id, and then lets the authenticators add credentials.
 * PerformRequest sends the prepared request and returns what ProcessResponse or ProcessException
 * builds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Cache;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using TalroVel.CalreTo.DataReplication.Messages;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services {
    public class Requestor {

        private readonly IEnumerable<IRequestAuthenticator> Authenticators;
        private readonly ResponseProcessor ResponseProcessor;

        public Requestor(IEnumerable<IRequestAuthenticator> authenticators, ResponseProcessor responseProcessor) {
            Authenticators = authenticators;
            ResponseProcessor = responseProcessor;
        }

        public virtual async Task<Response> PerformRequest(MetaDataDb db, Cache cache, AmbientAuthContext ambientAuthContext = null, HttpClient client = null) {
            if (ambientAuthContext == null) ambientAuthContext = new AmbientAuthContext();
            // Without an injected client, each call makes its own HttpClient.
            if (client == null) client = new HttpClient();
            HttpRequestMessage request = await PrepareRequest(db, cache, ambientAuthContext);
            try {
                // With ResponseHeadersRead the call returns once headers arrive, so
                // ProcessResponse reads the body and must finish before the using block disposes
                // the response.
                using (HttpResponseMessage resp = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead)) {
                    return await ResponseProcessor.ProcessResponse(db, cache, resp);
                }
            } catch (Exception exception) {
                // Failures while sending or processing become a Response instead of an exception;
                // PrepareRequest runs before the try, so its exceptions still propagate.
                return ResponseProcessor.ProcessException(db, exception, cache);
            }
        }

        async public Task<HttpRequestMessage> PrepareRequest(MetaDataDb db, Cache cache, AmbientAuthContext ambientAuthContext) {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, cache.AbsoluteUrl);

            // Set the accept header.
            if (cache.DataType == DataType.Database) {
                // Request a sqlite .db file.
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(ResourceDataPlusSchema.MIME_TYPE));
            }

            // Set the if-modified-since header.
            if (cache.PendingLastModifiedDate != null) {
                // With no pending date the header is not set, so the request asks for the full
                // resource.
                request.Headers.IfModifiedSince = (DateTime)cache.PendingLastModifiedDate;

                if (cache.DataType == DataType.Database) {
                    // Request an incremental update to the db file.
                    request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(ResourceData.MIME_TYPE));
                    // A database cache with a date ends with three Accept types: the full schema
                    // type added above, plus the data and delta types.
                    request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(ResourceDelta.MIME_TYPE));
                }
            }

            // Set the device id header.
            request.Headers.Add("X-Device-Id", Environment.MachineName);

            // Apply each authentication method to the request, if applicable.
            await Authenticators.ApplyCredentials(db, cache, ambientAuthContext, request);

            // Authenticators run after all other headers are set, so they receive the request
            // otherwise complete.
            return request;
        }
    }
}
