/*
 * Public contract for a replication agent. Callers register named caches against URLs, with an
 * optional poll interval, query object and authentication. They then read each cache's stored data
 * as a SQLite connection, a deserialized JSON object or a file path. Each cache exposes its sync
 * history and the registrants that asked for it, and Sync triggers a refresh that yields a
 * response record.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Interfaces
{
    public interface IDataAgent
    {
        string UserName { get; }
        string BaseUrl { get; }

        string MEMAuthToken { get; set; }

        void Register(string name, string url, long? poll, DataType type = DataType.Database, string registree = "", object query = null, AuthType auth = AuthType.None, string user = null, string pass = null);
        void Deregister(string name, string registree = "");
        IDataCache Cache(string name);
        IEnumerable<IDataCache> Caches();
        void Destroy();
        void DestroyAllOtherAgents();
    }

    public interface IDataCache
    {
        string Name { get; }
        string Url { get; }
        DataType Type { get; }

        DateTime? LastSyncDate { get; }
        DateTime? LastModifiedDate { get; }
        IDataResponse LastResponse { get; }
        IEnumerable<IDataResponse> Responses { get; }

        IEnumerable<IRegistration> Registrations { get; }

        Task<IDataResponse> Sync();

        SQLiteConnection GetDbConnection();
        T GetJson<T>();
        string GetFile();
        string GetCachePath();
    }

    public interface IRegistration
    {
        string Registree { get; }
        long? Poll { get; }
    }

}
