using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalroVel.CalreTo.DataReplication.Messages;

namespace TalroVel.CalreTo.DataReplication.ImportApi
{
	/// <summary>
	/// Each call builds and disposes its own HttpClient, so no connection or header state is kept
	/// between calls.
	/// </summary>
	public class DataApi : BaseApi
	{
		public DataApi (Uri uri, string userName, string clientGuid, string encryptedPassword) : base(uri, userName, clientGuid, encryptedPassword)
		{
		}

		public DataApi (Uri uri, string userName, string clientGuid, string encryptedPassword, TimeSpan requestTimeout) : base(uri, userName, clientGuid, encryptedPassword, requestTimeout)
		{
		}

		public DataApi (Uri uri, string authToken) : base(uri, authToken)
		{
		}

		public DataApi (Uri uri, string authToken, TimeSpan requestTimeout) : base(uri, authToken, requestTimeout)
		{
		}

		/// <summary>
		/// Replaces the resource data.
		/// </summary>
		/// <returns>The response message.</returns>
		/// <param name="resourceName">Name of the resource.</param>
		/// <param name="customerName">Name of the customer.</param>
		/// <param name="tables">A dictionary containing all tables that should be imported (the key is the resource name).</param>
		public async Task<HttpResponseMessage> PutResourceData(string resourceName, string customerName, Dictionary<string, IEnumerable<Dictionary<string, object>>> tables)
		{
			if (string.IsNullOrEmpty (resourceName)) {
				throw new ArgumentNullException ("resourceName");
			}

			if (string.IsNullOrEmpty (customerName)) {
				throw new ArgumentNullException ("customerName");
			}

			if (tables == null) {
				throw new ArgumentNullException ("tables");
			}

			// An empty set is rejected rather than sent, so a replace never goes out with no
			// tables.
			if (tables.Count == 0) {
				throw new ArgumentException ("tables should not be empty", "tables");
			}
				
			using (var client = PrepareHttpClient ()) {
				return await client.PutAsJsonAsync (string.Concat (customerName, "/", resourceName), tables);
			}
		}

		/// <summary>
		/// Patchs the resource data.
		/// </summary>
		/// <returns>The response message.</returns>
		/// <param name="resourceName">Resource name.</param>
		/// <param name="customerName">Name of the customer.</param>
		/// <param name="updates">A dictionary containing all entities to be updated (the key is the entity guid, the value is the additional entity info).</param>
		public async Task<HttpResponseMessage> PatchResourceData(string resourceName, string customerName, Dictionary<string, EntityPatchRequest> updates)
		{
			if (string.IsNullOrEmpty (resourceName)) {
				throw new ArgumentNullException ("resourceName");
			}

			if (string.IsNullOrEmpty (customerName)) {
				throw new ArgumentNullException ("customerName");
			}

			if (updates == null) {
				throw new ArgumentNullException ("updates");
			}

			// An empty patch is rejected before any request is made.
			if (updates.Count == 0) {
				throw new ArgumentException ("updates should not be empty", "updates");
			}

			using (var client = PrepareHttpClient ()) {
				// PATCH is built by hand because HttpClient here has no PatchAsync helper.
				using (var request = new HttpRequestMessage (new HttpMethod ("PATCH"), string.Concat (customerName, "/", resourceName))) {
					// Serialized with JsonConvert and sent as UTF-8 with the formatter's JSON
					// media type.
					request.Content = new StringContent (JsonConvert.SerializeObject (updates), System.Text.Encoding.UTF8, System.Net.Http.Formatting.JsonMediaTypeFormatter.DefaultMediaType.MediaType);

					// The response is returned whatever its status code; callers must check it
					// themselves.
					return await client.SendAsync (request);
				}
			}
		}

		public async Task<HttpResponseMessage> DeleteResourceData(string resourceName, string customerName)
		{
			if (string.IsNullOrEmpty (resourceName)) {
				throw new ArgumentNullException ("resourceName");
			}

			if (string.IsNullOrEmpty (customerName)) {
				throw new ArgumentNullException ("customerName");
			}

			using (var client = PrepareHttpClient ()) {
				// The path is relative, so it resolves against BaseAddress like PUT and PATCH.
				return await client.DeleteAsync (string.Concat (customerName, "/", resourceName));
			}
		}
	}
}
