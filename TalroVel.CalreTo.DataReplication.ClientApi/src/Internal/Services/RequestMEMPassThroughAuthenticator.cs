/*
 * Authenticator for caches whose AuthType is MEMPassThrough. It keeps no credentials of its own.
 * When asked to store them, it clears the cache's user, password and encrypted password and saves
 * the cache. At request time it gives the ambient token to the encrypted-credentials service,
 * which adds it to the request.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System.Threading.Tasks;
using TalroVel.CalreTo.DataReplication.Messages;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services {
    public class RequestMEMPassThroughAuthenticator : IRequestAuthenticator {

        private readonly DataReplication.Messages.IEncryptedCredentialsService CredentialsService;

        public RequestMEMPassThroughAuthenticator(IEncryptedCredentialsService credentialsService) {
            CredentialsService = credentialsService;
        }

        public bool CanHandle(Cache cache) {
            // RequestAuthenticatorExtensions uses this check to choose this authenticator.
            return cache.AuthType == DataReplication.ClientApi.Interfaces.AuthType.MEMPassThrough;
        }

        public void StoreCredentials(MetaDataDb db, Cache cache, string user, string pass) {
            // No credentials should be stored in the cache in this scenario
            cache.AuthUser = null;
            cache.AuthPass = null;
            cache.AuthEncryptedPass = null;
            // The user and pass arguments are ignored. The cleared cache is saved with no
            // transaction.
            db.Caches.Update(cache, null);
        }

        public Task ApplyCredentials(MetaDataDb db, Cache cache, AmbientAuthContext ambientContext, System.Net.Http.HttpRequestMessage request) {
            // A null or empty token leaves the request unchanged. ambientContext itself must not
            // be null.
            if (!string.IsNullOrEmpty(ambientContext.MEMAuthToken)) {
                CredentialsService.AddEncryptedCredentialsToRequest(request, ambientContext.MEMAuthToken);
            }
            // The work here is synchronous, so an already completed task is returned to meet the
            // Task signature.
            return Task.FromResult<int>(0);
        }

        public void HandleErrorAuthMethod(MetaDataDb db, System.Net.Http.HttpRequestMessage request, System.Net.Http.HttpResponseMessage response, Cache cache) {
        }
    }
}
