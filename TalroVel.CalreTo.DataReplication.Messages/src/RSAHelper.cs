using System;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace TalroVel.CalreTo.DataReplication.Messages
{
  /// <summary>
  /// A supporting class that manages the encrypt/decrypt algorithm used by the EncryptedCredentialsService
  /// </summary>
  public class RSAHelper
  {
    private RSACryptoServiceProvider _encryptionProvider;

    /// <summary>
    /// Constructor including the encryption/decryption provider
    /// </summary>
    /// <param name="rsa"></param>
    public RSAHelper(RSACryptoServiceProvider rsa)
    {
      _encryptionProvider = rsa;
    }

    /// <summary>
    /// Performs encryption of the plain text password.
    /// </summary>
    /// <param name="plainTextPassword"></param>
    /// <returns>Base-64 encoded array of bytes</returns>
    public string EncryptPassword(string plainTextPassword)
    {
      var passwordBytes = Encoding.Unicode.GetBytes(plainTextPassword);

      var encryptedBytes = _encryptionProvider.Encrypt(passwordBytes, false);

      return System.Convert.ToBase64String(encryptedBytes);
    }

    /// <summary>
    /// Runs the server side decryption algorithm to get the plain text password.
    /// </summary>
    /// <param name="encryptedPassword">The base64 encoded encrypted password</param>
    /// <returns>The plain text password</returns>
    public string DecryptPassword(string encryptedPassword)
    {
      var cipherText = System.Convert.FromBase64String(encryptedPassword);
      var plainTextBytes = _encryptionProvider.Decrypt(cipherText, false);

      return Encoding.Unicode.GetString(plainTextBytes);
    }
  }
}
