/*
 * Hands each credential operation to the first authenticator in the sequence whose CanHandle
 * accepts the cache. Later matches are skipped, and nothing happens when no authenticator matches.
 * The three operations are storing a user and password, applying credentials to an outgoing
 * HttpRequestMessage, and handling an authentication error response.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces {
    public static class RequestAuthenticatorExtensions {

        public static void StoreCredentials(this IEnumerable<IRequestAuthenticator> authenticators, MetaDataDb db, Cache cache, string user, string pass) {
            foreach (var auth in authenticators) {
                // The order of the sequence sets priority. Once one authenticator matches, no
                // other one sees the call.
                if (auth.CanHandle(cache)) {
                    auth.StoreCredentials(db, cache, user, pass);
                    break;
                }
            }
        }

        public async static Task ApplyCredentials(this IEnumerable<IRequestAuthenticator> authenticators, MetaDataDb db, Cache cache, AmbientAuthContext ambientContext, System.Net.Http.HttpRequestMessage request) {
            foreach (var auth in authenticators) {
                if (auth.CanHandle(cache)) {
                    // The call is awaited, so the request is fully prepared before this task
                    // completes.
                    await auth.ApplyCredentials(db, cache, ambientContext, request);
                    break;
                }
            }
        }

        public static void HandleErrorAuthMethod(this IEnumerable<IRequestAuthenticator> authenticators, MetaDataDb db, HttpRequestMessage request, HttpResponseMessage response, Cache cache) {
            foreach (var auth in authenticators) {
                if (auth.CanHandle(cache)) {
                    auth.HandleErrorAuthMethod(db, request, response, cache);
                    break;
                }
            }
        }
    }
}
