/*
 * Acts as the per-user entry point for replication. The constructor registers or fetches the agent
 * record through RegistrationService, and each public method opens its own short-lived MetaDataDb
 * on DBMS, then delegates to RegistrationService or the metadata tables. DataCache wrappers are
 * memoized in a per-instance dictionary keyed by cache name. The dictionary of DataAgent instances
 * keyed by user name comes from the caller and is shared. The destroy methods evict from that
 * shared dictionary, and Deregister evicts the matching wrapper.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Facades
{
    public class DataAgent : IDataAgent
    {
        private readonly Agent Agent;
        private readonly CacheFileManager FileManager;
        private readonly DBMS DBMS;
        private readonly RegistrationService RegistrationService;
        private readonly Requestor Requestor;
        /// <summary>
        /// Supplied by whoever constructs this agent and keyed by Agent.UserName, so evictions made
        /// here are visible to every holder of the dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, DataAgent> Agents;
        /// <summary>
        /// One instance is handed to every DataCache created here, so setting MEMAuthToken updates
        /// that shared object rather than a per-cache value.
        /// </summary>
        private readonly AmbientAuthContext AmbientAuthContext;
        private readonly ConcurrentDictionary<string, DataCache> caches;

        public DataAgent(string username, string baseUrl, string memAuthToken, Config config, CacheFileManager fileManager, DBMS dbms, RegistrationService registrationService, Requestor requestor, ConcurrentDictionary<string, DataAgent> cachedAgents)
        {
            FileManager = fileManager;
            DBMS = dbms;
            RegistrationService = registrationService;
            Requestor = requestor;
            Agents = cachedAgents;
            AmbientAuthContext = new AmbientAuthContext
            {
                MEMAuthToken = memAuthToken
            };
            caches = new ConcurrentDictionary<string, DataCache>();
            // Registration happens during construction, so the metadata store must be reachable
            // before any member is used. UserName and BaseUrl come from the returned record, not
            // the constructor arguments.
            using (var meta = new MetaDataDb(DBMS))
               Agent = RegistrationService.RegisterAgent(meta, username, baseUrl);
        }

        public string UserName => Agent.UserName;

        public string BaseUrl => Agent.BaseUrl;

        public string MEMAuthToken {
            get => AmbientAuthContext.MEMAuthToken;
            set => AmbientAuthContext.MEMAuthToken = value;
        }

        public void Register(string name, string url, long? poll, DataType type = DataType.Database, string registree = "", object query = null, AuthType auth = AuthType.None, string user = null, string pass = null)
        {
            using (var meta = new MetaDataDb(DBMS))
                RegistrationService.Register(meta, Agent, name, url, poll, type, registree, query, auth, user, pass);
        }

        public void Deregister(string name, string registree)
        {
            using (var meta = new MetaDataDb(DBMS))
            {
                var destroyed = RegistrationService.Deregister(meta, Agent, name, registree);
                // The memoized wrapper is dropped only when RegistrationService reports true;
                // otherwise it stays in the dictionary.
                if (destroyed)
                    removeCachedCache(name);
            }
        }

        public IDataCache Cache(string name)
        {
            // Try local, cached transient reference
            if (caches.TryGetValue(name, out var dataCache))
                return dataCache;

            // Check database and assign
            using (var meta = new MetaDataDb(DBMS))
            {
                // A miss returns null rather than throwing; a hit is wrapped and memoized, so
                // later calls take the dictionary path above.
                var cache = meta.Caches.ReadByNameAndAgent(name, Agent);
                return (cache == null) ? null : prepareDataCache(meta, cache);
            }
        }

        public IEnumerable<IDataCache> Caches()
        {
            using (var meta = new MetaDataDb(DBMS))
            {
                var items = new List<IDataCache>();
                var caches = meta.Caches.ReadAllForAgent(Agent);
                foreach (var cache in caches)
                {
                    // The local variable caches shadows the field, hence this.caches. Memoized
                    // wrappers are reused, so callers get the same instance that Cache(name)
                    // returns.
                    if (!this.caches.TryGetValue(cache.Name, out var dataCache))
                        dataCache = prepareDataCache(meta, cache);
                    items.Add(dataCache);
                }

                return items;
            }
        }

        private DataCache prepareDataCache(MetaDataDb db, Cache cache)
        {
            var dataCache = new DataCache(cache, DBMS, Requestor, FileManager, AmbientAuthContext);
            caches[cache.Name] = dataCache; // Quietly replaces any cached instance if already present (shouldn't happen)
            return dataCache;
        }

        public void Destroy()
        {
            using (var meta = new MetaDataDb(DBMS))
            {
                RegistrationService.Destroy(meta, Agent);
                removeCachedAgent(Agent);
            }
        }

        public void DestroyAllOtherAgents()
        {
            using (var db = new MetaDataDb(DBMS))
            {
                // Agents are compared by UserName only, so every stored agent whose user name
                // differs from this one is destroyed and evicted.
                foreach (var agent in db.Agents.Read())
                    if (Agent.UserName != agent.UserName)
                    {
                        RegistrationService.Destroy(db, agent);
                        removeCachedAgent(agent);
                    }
            }
        }

        /// <summary>
        /// Eviction goes by user name and removes whatever DataAgent is stored under it, including
        /// this instance when called from Destroy.
        /// </summary>
        private void removeCachedAgent(Agent agent)
        {
            DataAgent value = null;
            // Do we already have it? Remove it
            if (Agents.ContainsKey(agent.UserName))
                Agents.TryRemove(agent.UserName, out value); // Doesn't error on failure as documented, so we don't try/catch
        }

        private void removeCachedCache(string name)
        {
            DataCache value = null;
            if (caches.ContainsKey(name))
                caches.TryRemove(name, out value); // We don't care about the object or error case, just try to remove it
        }
    }
}
