/*
 * Holds a host, a public key string and a key id, plus a long Id.
 */
namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models
{
    public class ServerEncryptionCertificate {
        public long Id { get; set; }

        public string Host { get; set; }

        public string PubKey { get; set; }

        public string KeyId { get; set; }
    }
}
