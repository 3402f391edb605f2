using Newtonsoft.Json;

namespace TalroVel.CalreTo.DataReplication.Messages
{
	public class AuthToken
  {
    /// <summary>
    /// The key ID of the public certificate used to encrypt the password.
    /// </summary>
    [JsonProperty("tokenGuid", Required = Required.Always)]
    public string TokenGuid { get; set; }

    /// <summary>
    /// The username. 
    /// </summary>
    [JsonProperty("userName", Required = Required.Always)]
    public string UserName { get; set; }

    /// <summary>
    /// The password encrypted by the RSA public key. 
    /// </summary>
    [JsonProperty("encryptedPassword", Required = Required.Always)]
    public string EncryptedPassword { get; set; }
  }
}
