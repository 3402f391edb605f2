/*
 * Sends HTTP requests that delete, store and fetch a customer's resource schema, each addressed at
 * Constants.DataImportUriPath followed by the customer name and then the resource name. Each
 * method first rejects missing names, then obtains a client from the base class's
 * PrepareHttpClient(null) and disposes it when the request finishes. Delete and put hand back the
 * raw response, so callers must inspect its status themselves, while get turns a successful body
 * into a ResourceSchema.
 */
namespace TalroVel.CalreTo.DataReplication.ImportApi {
    using TalroVel.CalreTo.DataReplication.Messages;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class ResourceSchemaApi : BaseApi {

        /// <summary>
        /// Credential-based forms and the token-based forms below only forward to the base class;
        /// the overloads with a TimeSpan also pass a request timeout through.
        /// </summary>
        public ResourceSchemaApi(Uri uri, string userName, string clientGuid, string encryptedPassword) : base(uri, userName, clientGuid, encryptedPassword) { }
        public ResourceSchemaApi(Uri uri, string userName, string clientGuid, string encryptedPassword, TimeSpan requestTimeout) : base(uri, userName, clientGuid, encryptedPassword, requestTimeout) { }

        public ResourceSchemaApi(Uri uri, string authToken) : base(uri, authToken) { }
        public ResourceSchemaApi(Uri uri, string authToken, TimeSpan requestTimeout) : base(uri, authToken, requestTimeout) { }


        public async Task<HttpResponseMessage> DeleteResourceSchema(string resourceName, string customerName) {

            // Empty strings are rejected as well as null, and both raise ArgumentNullException.
            if (String.IsNullOrEmpty(resourceName)) {
                throw new ArgumentNullException("resourceName");
            }

            if (String.IsNullOrEmpty(customerName)) {
                throw new ArgumentNullException("customerName");
            }

            using (var client = PrepareHttpClient(null)) {

                try {
                    return await client.DeleteAsync($"{Constants.DataImportUriPath}/{customerName}/{resourceName}");
                }
                catch (Exception e) {
                    // When the caught exception wraps another one, the inner exception is thrown
                    // in its place, so callers see the underlying cause; otherwise the original is
                    // rethrown.
                    if (e.InnerException != null) {
                        throw (e.InnerException);
                    }
                    throw;
                }

            }
        }

        public async Task<HttpResponseMessage> PutResourceSchema(string resourceName, string customerName, ResourceSchema schema) {

            if (String.IsNullOrEmpty(resourceName)) {
                throw new ArgumentNullException("resourceName");
            }

            if (String.IsNullOrEmpty(customerName)) {
                throw new ArgumentNullException("customerName");
            }

            if (schema == null) {
                throw new ArgumentNullException("schema");
            }

            using (var client = PrepareHttpClient(null)) {

                try {
                    // The schema is serialized as the JSON request body; a non-success status
                    // comes back in the response rather than as an exception.
                    return await client.PutAsJsonAsync($"{Constants.DataImportUriPath}/{customerName}/{resourceName}", schema);
                }
                catch (Exception e) {
                    if (e.InnerException != null) {
                        throw (e.InnerException);
                    }
                    throw;
                }

            }
        }

        public async Task<ResourceSchema> GetResourceSchema(string resourceName, string customerName) {
            if (String.IsNullOrEmpty(resourceName)) {
                throw new ArgumentNullException("resourceName");
            }

            if (String.IsNullOrEmpty(customerName)) {
                throw new ArgumentNullException("customerName");
            }

            using (var client = PrepareHttpClient(null)) {

                try {
                    var resp = await client.GetAsync($"{Constants.DataImportUriPath}/{customerName}/{resourceName}");
                    // A non-success status, or a success with an empty body, falls through to
                    // return null instead of throwing.
                    if (resp.IsSuccessStatusCode) {
                        var json = await resp.Content.ReadAsStringAsync();
                        if (!String.IsNullOrEmpty(json)) {
                            var schema = JsonConvert.DeserializeObject<ResourceSchema>(json);
                            return await Task.Run(() => { return schema; });
                        }
                    }

                    return null;
                }
                catch (Exception e) {
                    // Unlike the other two methods, failures here are logged and then rethrown as
                    // caught, without unwrapping an inner exception.
                    Log.Instance.ErrorException(e.Message, e);
                    throw;
                }
            }
        }
    }
}
