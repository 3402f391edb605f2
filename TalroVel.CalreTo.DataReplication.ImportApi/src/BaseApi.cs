/*
 * Holds the endpoint, the timeout and one of two credential sets for an HTTP API client, and
 * builds HttpClient instances that carry them. One constructor pair takes a user name, client guid
 * and encrypted password, and the other takes a single auth token. Both pairs validate their input
 * and fall back to a five-minute timeout. Subclasses call PrepareHttpClient for each request, and
 * it chooses the credential path by whether a token was set.
 */
using System;
using System.Net.Http;
using TalroVel.CalreTo.DataReplication.Messages;

namespace TalroVel.CalreTo.DataReplication.ImportApi
{
	public abstract class BaseApi
	{
		private static readonly TimeSpan DEFAULT_REQUEST_TIMEOUT = TimeSpan.FromMinutes(5);
		
		protected readonly IEncryptedCredentialsService credentialService;
		protected readonly string encryptedPassword;
		protected readonly Uri uri;
		protected readonly string userName;
		protected readonly string clientGuid;
		protected readonly string memAuthToken;

		public BaseApi (Uri uri, string userName, string clientGuid, string encryptedPassword) : this(uri, userName, clientGuid, encryptedPassword, DEFAULT_REQUEST_TIMEOUT)
		{
		}

		public BaseApi (Uri uri, string userName, string clientGuid, string encryptedPassword, TimeSpan requestTimeout)
		{
			if (string.IsNullOrEmpty (userName)) {
				throw new ArgumentNullException ("userName");
			}

			if (string.IsNullOrEmpty (clientGuid)) {
				throw new ArgumentNullException ("clientGuid");
			}

			if (string.IsNullOrEmpty (encryptedPassword)) {
				throw new ArgumentNullException ("encryptedPassword");
			}

			if (uri == null) {
				throw new ArgumentNullException ("uri");
			}

			// Each instance creates its own credentials service, and the readonly field means it
			// cannot be replaced after construction.
			credentialService = new EncryptedCredentialsService ();

			this.uri = uri;
			this.userName = userName;
			this.encryptedPassword = encryptedPassword;
			this.clientGuid = clientGuid;
			// RequestTimeout can be changed later, but the new value only reaches clients that
			// PrepareHttpClient creates after the change.
			RequestTimeout = requestTimeout;
		}

		public BaseApi (Uri uri, string memAuthToken) : this(uri, memAuthToken, DEFAULT_REQUEST_TIMEOUT)
		{
		}

		public BaseApi (Uri uri, string memAuthToken, TimeSpan requestTimeout)
		{
			if (string.IsNullOrEmpty(memAuthToken)) {
				throw new ArgumentNullException ("memAuthToken");
			}

			if (uri == null) {
				throw new ArgumentNullException ("uri");
			}

			credentialService = new EncryptedCredentialsService ();

			this.uri = uri;
			this.memAuthToken = memAuthToken;
			RequestTimeout = requestTimeout;
		}

		public TimeSpan RequestTimeout {
			get;
			set;
		}

		protected HttpClient PrepareHttpClient (HttpClient client = null)
		{
			// A client passed in by the caller keeps its own BaseAddress and Timeout; only a newly
			// created client gets uri and RequestTimeout.
			var httpClient = client ?? new HttpClient () {
				BaseAddress = uri,
				Timeout = RequestTimeout
			};
			httpClient.DefaultRequestHeaders.Accept.Clear ();
			httpClient.DefaultRequestHeaders.Accept.Add (new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue ("application/json"));
			httpClient.DefaultRequestHeaders.Add ("X-Device-Id", System.Environment.MachineName);

			// In password mode memAuthToken stays null, so this test selects the user, password
			// and guid path.
			if (string.IsNullOrEmpty (memAuthToken)) {
				credentialService.AddEncryptedCredentialsToClient (httpClient, userName, encryptedPassword, clientGuid);
			} else {
				credentialService.AddEncryptedCredentialsToClient (httpClient, memAuthToken);
			}

			return httpClient;
		}
	}
}
