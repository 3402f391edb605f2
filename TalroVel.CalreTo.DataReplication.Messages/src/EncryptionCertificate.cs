namespace TalroVel.CalreTo.DataReplication.Messages
{
	/// <summary>
	/// Models a certificate required for encryption (using asymmetric keypair)
	/// </summary>
	public class EncryptionCertificate
  {
    /// <summary>
    /// The asymmetric public key.  
    /// </summary>
    public string PEM { get; set; }

    /// <summary>
    /// The key id used/expected by the server 
    /// </summary>
    public string Guid { get; set; }
  }
}
