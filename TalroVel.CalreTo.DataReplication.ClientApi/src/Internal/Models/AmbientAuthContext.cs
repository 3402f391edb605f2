/*
 * Carries the token that RequestMEMPassThroughAuthenticator adds to outgoing requests when it is
 * non-empty.
 */
namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models
{
    public class AmbientAuthContext {

        public string MEMAuthToken { get; set; }
    }
}
