using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalroVel.CalreTo.DataReplication.Messages
{
  /// <summary>
  /// Encapsulates the logic of using encrypted credentials in an HTTP Server and HTTP Client.
  /// </summary>
  public class EncryptedCredentialsService : IEncryptedCredentialsService
  {
    #region Public Methods

    private const string CERTIFICATE_URL_RELATIVE_TO_SERVER = "/_cert";

    /// <summary>
    /// Requests the public key of the data replication server. 
    /// </summary>
    /// <param name="serverUrl">The URL of the data replication server (not the underlying resource you are requesting synchronization for). </param>
    /// <param name="client">An existing HttpClient object for the server.</param>
    /// <returns>The EncryptionCertificate returned by the server that contains the public key.  This key can 
    /// be safely stored in the client application as it is public. </returns>
    public virtual async Task<EncryptionCertificate> GetEncryptionCertificate(string serverUrl,
      HttpClient client = null)
    {
      // serverUrl is typically a line off app.config, so we need to throw this if we find a null value.
      if (string.IsNullOrWhiteSpace(serverUrl)) {
        throw new ArgumentNullException("serverUrl");
      }

      Uri serverUri;
      if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out serverUri)) {
        throw new ArgumentException("must be a valid absolute url", "serverUrl");
      }

      return await GetEncryptionCertificate(serverUri, client);
    }

    /// <summary>
    /// Requests the public key of the data replication server. 
    /// </summary>
    /// <param name="serverUri">The URI of the data replication server (not the underlying resource you are requesting synchronization for). </param>
    /// <param name="client">An existing HttpClient object for the server.</param>
    /// <returns>The EncryptionCertificate returned by the server that contains the public key.  This key can
    /// be safely stored in the client application as it is public. </returns>
    public async Task<EncryptionCertificate> GetEncryptionCertificate(Uri serverUri,
      HttpClient client = null)
    {
      if (!serverUri.IsAbsoluteUri) {
        throw new ArgumentException("must be an absolute uri", "serverUri");
      }

      var certificateUri = GetCertificateUri(serverUri);

      if (client == null) {
        client = new HttpClient();
      }

      using (var request = new HttpRequestMessage(HttpMethod.Get, certificateUri)) {
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        using (var response = await client.SendAsync(request)) {
          response.EnsureSuccessStatusCode();

          var resultString = await response.Content.ReadAsStringAsync();
          return JsonConvert.DeserializeObject<EncryptionCertificate>(resultString);
        }
      }
    }

    public static Uri GetCertificateUri(Uri serverUri)
    {
      if (serverUri == null)
        throw new ArgumentNullException("resourceUri");

      var builder = new UriBuilder(serverUri);
      builder.Path += CERTIFICATE_URL_RELATIVE_TO_SERVER;
      // might result in double slashes, so clear those out
      builder.Path = builder.Path.Replace("//", "/");

      return builder.Uri;
    }

    /// <summary>
    /// During any request to the data replication server, including requests for resource schema, this extension method
    /// can be used to add the credentials to the client.  These credentials are then read by the data replication server 
    /// and used to authenticate the user for any request. 
    /// </summary>
    /// <param name="request"></param>
    /// <param name="userName"></param>
    /// <param name="encryptedPassword"></param>
    /// <param name="keyId"></param>
    public void AddEncryptedCredentialsToRequest(HttpRequestMessage request,
      string userName,
      string encryptedPassword,
      string keyId)
    {
      var credentials = buildAuthToken(userName, encryptedPassword, keyId);
      request.Headers.Add(CustomHeaders.AUTH_HEADER, credentials);
    }

    public void AddEncryptedCredentialsToRequest(HttpRequestMessage request,
      string memAuthToken)
    {
      request.Headers.Add(CustomHeaders.MEMAUTH_HEADER, memAuthToken);
    }

    /// <summary>
    /// Sets up encrypted credentials against the sync client. 
    /// </summary>
    /// <param name="client">The source HttpClient</param>
    /// <param name="userName">The user name for the username/password</param>
    /// <param name="encryptedPassword">The encrypted password.  An encrypted password is a plaintext password string 
    /// encrypted by a PEM (encryption certificate / public key) obtained from the data replication server.  See 
    /// EncryptPassword for more details.</param>
    /// <param name="keyId">The guid of the encryption certificate obtained by the data replication server that was used 
    /// to encrypt the password.</param>
    public void AddEncryptedCredentialsToClient(HttpClient client,
      string userName,
      string encryptedPassword,
      string keyId)
    {
      var credentials = buildAuthToken(userName, encryptedPassword, keyId);
      client.DefaultRequestHeaders.Add(CustomHeaders.AUTH_HEADER, credentials);
    }

    /// <summary>
    /// Sets up mem auth against the sync client. 
    /// </summary>
    /// <param name="client">The source HttpClient</param>
    /// <param name="memAuthToken">The mem auth token generated by the authenticating identity server</param>
    public void AddEncryptedCredentialsToClient(HttpClient client,
      string memAuthToken)
    {
      client.DefaultRequestHeaders.Add(CustomHeaders.MEMAUTH_HEADER, memAuthToken);
    }

    /// <summary>
    /// If encrypted credentials are attached to a request, this method will return the public key guid
    /// so the server can select the appropriate private key to use to decrypt the plain text password. 
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public string ReadKeyIdFromRequest(HttpRequestMessage request)
    {
      IEnumerable<string> headerValues;
      if (!request.Headers.TryGetValues(CustomHeaders.AUTH_HEADER, out headerValues))
        return null;

      var tokenData = headerValues.FirstOrDefault();

      if (tokenData == null)
        return null;

      try {
        var token = JsonConvert.DeserializeObject<AuthToken>(tokenData);
        return token.TokenGuid;
      } catch (JsonException) {
        return null;
      }
    }

    #endregion

    #region Private Methods

    private string buildAuthToken(string userName, string encryptedPassword, string keyId)
    {
      var authToken = new AuthToken {
        TokenGuid = keyId,
        UserName = userName,
        EncryptedPassword = encryptedPassword
      };

      return JsonConvert.SerializeObject(authToken);
    }

    #endregion

    #region Public API (encryption)

    ///	<summary>
    ///	Given a plain text password and the PEM file obtained from the data replication server,
    ///	which is the encryption certificate, returns the base64 encoded byte array version.  This 
    ///	function is used to encrypt the password before it is sent over the wire. 
    ///	</summary>
    ///	<param name="plainTextPassword">This is your plain text password for authentication.
    ///	This method will immediately encrypt the password and discard the plain text version.
    ///	</param> 
    ///	<param name="certificate">The certificate can be queried by the client prior
    ///	to making any resource requests.  The PEM can be found on the certificate object
    ///	and all calls to the data replication server in the EncryptedCredentialsService
    ///	API require the encryption certificate.  
    ///	</param> 
    public string EncryptPassword(string plainTextPassword, EncryptionCertificate certificate)
    {
      return EncryptPassword(plainTextPassword, certificate.PEM);
    }

    /// <summary>
    /// Can be used when the full encryption certificate is not yet
    /// available and only the PEM is available.
    /// </summary>
    /// <param name="plainTextPassword"></param>
    /// <param name="pem">The Server's PEM</param>
    /// <returns>String-encrypted password</returns>
    public string EncryptPassword(string plainTextPassword, string pem)
    {
      var provider = GetPublicRSA(pem);
      var helper = new RSAHelper(provider);

      return helper.EncryptPassword(plainTextPassword);
    }

    public RSACryptoServiceProvider GetPublicRSA(string pem)
    {
      var certificateBytes = Convert.FromBase64String(pem);
      var certificateX509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificateBytes);
      return (RSACryptoServiceProvider) certificateX509.PublicKey.Key;
    }

    #endregion
  }
}
