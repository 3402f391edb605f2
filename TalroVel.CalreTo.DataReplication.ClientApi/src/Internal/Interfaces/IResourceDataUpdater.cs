/*
 * Strategy for writing downloaded content into a cache: CanHandle matches a cache and content
 * type, and Update consumes the HTTP content and reports the resulting status.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces
{
    public interface IResourceDataUpdater
    {
        bool CanHandle(Cache resource, string contentType);
        Task<DataResponseStatus> Update(MetaDataDb db, Cache cache, string contentType, HttpContent httpContent);
    }
}
