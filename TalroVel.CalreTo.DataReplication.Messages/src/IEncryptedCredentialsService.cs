using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace TalroVel.CalreTo.DataReplication.Messages
{
  public interface IEncryptedCredentialsService
  {

		/// <summary>
		/// Requests the public key of the data replication server. 
		/// </summary>
		/// <param name="resourceUrl">The url of a Data Replication resource on the server.</param>
		/// <param name="client">An existing HttpClient object for the server.</param>
		/// <returns>The EncryptionCertificate returned by the server that contains the public key.  This key can 
		/// be safely stored in the client application as it is public. </returns>
		Task<EncryptionCertificate> GetEncryptionCertificate(string resourceUrl, HttpClient client = null);

    Task<EncryptionCertificate> GetEncryptionCertificate(Uri resourceUri, HttpClient client = null);

    void AddEncryptedCredentialsToRequest(HttpRequestMessage request,
      string userName,
      string encryptedPassword,
      string keyId);

		void AddEncryptedCredentialsToRequest(HttpRequestMessage request,
			string memAuthToken);

		void AddEncryptedCredentialsToClient(HttpClient client,
      string userName,
      string encryptedPassword,
      string keyId);

		void AddEncryptedCredentialsToClient(HttpClient client,
			string memAuthToken);

		#region encryption Support
		/// <summary>
		///     Given a plain text password and the PEM file obtained from the data replication server,
		///     which is the encryption certificate, returns the base64 encoded byte array version.  This 
		///     function is used to encrypt the password before it is sent over the wire. 
		/// </summary>
		/// <param name="plainTextPassword">This is your plain text password for authentication.
		///     This method will immediately encrypt the password and discard the plain text version.
		/// </param> 
		/// <param name="certificate">The certificate can be queried by the client prior
		///     to making any resource requests.  The PEM can be found on the certificate object
		///     and all calls to the data replication server in the EncryptedCredentialsService
		///     API require the encryption certificate.  
		/// </param> 
		string EncryptPassword(string plainTextPassword, EncryptionCertificate certificate);

		/// <summary>
		/// Can be used when the full encryption certificate is not yet
		/// available and only the PEM is available.
		/// </summary>
		/// <param name="plainTextPassword"></param>
		/// <param name="pem">The Server's PEM</param>
		/// <returns>String-encrypted password</returns>
		string EncryptPassword(string plainTextPassword, string pem);

		RSACryptoServiceProvider GetPublicRSA(string pem);

		/// <summary>
		/// If encrypted credentials are attached to a request, this method will return the public key guid
		/// so the server can select the appropriate private key to use to decrypt the plain text password. 
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		string ReadKeyIdFromRequest(HttpRequestMessage request);

	#endregion
}
}
