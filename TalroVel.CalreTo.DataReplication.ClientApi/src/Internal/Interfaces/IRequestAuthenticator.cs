/*
 * Strategy for one authentication scheme: CanHandle matches a cache, StoreCredentials saves the
 * user and password at registration, ApplyCredentials adds them to an outgoing request, and
 * HandleErrorAuthMethod handles a rejected method.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces
{
    public interface IRequestAuthenticator
    {
        bool CanHandle(Cache cache);
        void StoreCredentials(MetaDataDb db, Cache cache, string user, string pass);
        Task ApplyCredentials(MetaDataDb db, Cache cache, AmbientAuthContext ambientContext, HttpRequestMessage request);
        void HandleErrorAuthMethod(MetaDataDb db, HttpRequestMessage request, HttpResponseMessage response, Cache cache);
    }
}
