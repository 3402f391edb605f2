/*
 * Persists agents, caches and registrations in the metadata database and ties each cache to a data
 * file. RegisterAgent runs first to obtain the Agent that Register, Deregister and Destroy take.
 * Register upserts the cache by name within the agent and stores credentials when an auth type is
 * given. It then upserts the registration for the registree. A cache remains while any registree
 * holds it, and the last Deregister removes its rows in one transaction and deletes its file.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    public class RegistrationService
    {
        private readonly Config Config;
        private readonly IEnumerable<IRequestAuthenticator> Authenticators;
        private readonly CacheFileManager FileManager;

        /// <summary>
        /// The pools are static, so every instance shares them; each guarded section takes a lock
        /// object keyed by the data folder path, with a separate pool for agent, cache and
        /// registration upserts and for registration deletes.
        /// </summary>
        private static LockPool upsertAgentLocks = new LockPool(500);
        private static LockPool upsertCacheLocks = new LockPool(500);
        private static LockPool upsertRegistrationLocks = new LockPool(500);
        private static LockPool deleteRegistrationLocks = new LockPool(500);

        public RegistrationService(Config config, IEnumerable<IRequestAuthenticator> authenticators, CacheFileManager fileManager)
        {
            Config = config;
            Authenticators = authenticators;
            FileManager = fileManager;
        }

        /// <summary>
        /// Validates a non-empty base URL as well-formed and absolute, then returns the agent
        /// stored for the user, creating it if absent. An existing agent's base URL changes only
        /// when a different non-empty one is passed, so null or empty keeps the stored value.
        /// </summary>
        public Agent RegisterAgent(MetaDataDb db, string username, string baseUrl)
        {
            if (!string.IsNullOrEmpty(baseUrl))
            {
                var baseUri = new Uri(baseUrl, UriKind.RelativeOrAbsolute);
                if (!baseUri.IsWellFormedOriginalString())
                {
                    throw new ArgumentException("must be a valid url", nameof(baseUrl));
                }
                if (!baseUri.IsAbsoluteUri)
                {
                    throw new ArgumentException("must be an absolute url", nameof(baseUrl));
                }
            }

            lock (upsertAgentLocks.GetLockObject(Config.DataFolder))
            {
                var agent = db.Agents.ReadForUser(username);
                if (agent == null)
                {
                    agent = new Agent
                    {
                        UserName = username,
                        BaseUrl = baseUrl,
                    };
                    db.Agents.Create(agent);
                }
                else if (!string.IsNullOrEmpty(baseUrl) && agent.BaseUrl != baseUrl)
                {
                    agent.BaseUrl = string.IsNullOrEmpty(baseUrl) ? agent.BaseUrl : baseUrl;
                    db.Agents.Update(agent);
                }
                return agent;
            }
        }


        /// <summary>
        /// Returns the cache with a registration for the registree in place. Caches are keyed by
        /// name within the agent. Re-registering a name must use the same data type, and a
        /// different URL overwrites the stored one.
        /// </summary>
        public Cache Register(
            MetaDataDb db, Agent agent, string name, string url, long? poll,
            DataType type = DataType.Database, string registree = null, object query = null,
            AuthType? auth = null, string user = null, string pass = null
        )
        {
            // The URL is validated and the query appended before comparison, so the same address
            // with a different query object counts as a changed URL.
            url = prepareUrl(agent, url, query);
            Cache cache = null;

            // First, we add/update a cache
            lock (upsertCacheLocks.GetLockObject(Config.DataFolder))
            {
                cache = db.Caches.ReadByNameAndAgent(name, agent);
                if (cache == null)
                {
                    // A new cache starts with AuthType.None, and its empty data file is created
                    // immediately, so the file exists before any sync.
                    cache = new Cache
                    {
                        SessionId = agent.Id,
                        Session = agent,
                        Name = name,
                        Url = url,
                        DataType = type,
                        DataFile = FileManager.CreateCacheFile(type),
                        AuthType = AuthType.None
                    };
                    db.Caches.Create(cache);
                }
                else
                {
                    // A type mismatch throws rather than reusing the cache, because the data
                    // file's extension was chosen from the original type.
                    if (cache.DataType != type)
                    {
                        throw new ArgumentException("A resource has already been registered at '" + name + "' with a different data type", nameof(type));
                    }
                    if (cache.Url != url)
                    {
                        cache.Url = url;
                        db.Caches.Update(cache);
                    }
                }
            }

            // Enable authentication
            if (auth != null)
            {
                cache.AuthType = (AuthType)auth;
                // The extension call on the authenticator collection is in
                // RequestAuthenticatorExtensions.
                Authenticators.StoreCredentials(db, cache, user, pass);
            }

            // Then, we add/update a registration
            lock (upsertRegistrationLocks.GetLockObject(Config.DataFolder))
            {
                // Registrees are matched by ordinal string equality, so null and empty string
                // count as different registrees.
                var reg = cache.Registrations.FirstOrDefault(r => r.Registree == registree);
                if (reg == null)
                {
                    reg = new Registration
                    {
                        ResourceId = cache.Id,
                        Registree = registree,
                        Poll = poll
                    };
                    // Both the database row and the in-memory list are updated, so later reads of
                    // this cache object see the registration without a reload.
                    db.Registrations.Create(reg);
                    cache.Registrations.Add(reg);
                }
                else if (reg.Poll != poll)
                {
                    reg.Poll = poll;
                    db.Registrations.Update(reg);
                }
                return cache;
            }
        }

        /// <summary>
        /// Returns true when the cache no longer exists afterwards: either it was absent, or every
        /// registration belonged to this registree and the whole cache was removed. Returns false
        /// when other registrees still hold the cache; in that case only this registree's
        /// registration is removed, if one exists.
        /// </summary>
        public bool Deregister(MetaDataDb db, Agent agent, string name, string registree)
        {
            lock (deleteRegistrationLocks.GetLockObject(Config.DataFolder))
            {
                var cache = db.Caches.ReadByNameAndAgent(name, agent);
                if (cache != null)
                {
                    // All returns true for an empty list as well, so a cache with no registrations
                    // is removed outright. Example: with registrees {"a","a"}, deregistering "a"
                    // removes the cache, while with {"a","b"} only the "a" row goes.
                    if (cache.Registrations.All(r => r.Registree == registree))
                    {
                        Deregister(db, cache);
                        return true;
                    }
                    else
                    {
                        var reg = cache.Registrations.FirstOrDefault(r => r.Registree == registree);
                        if (reg != null)
                        {
                            db.Registrations.Delete(reg);
                            cache.Registrations.Remove(reg);
                        }
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
        }


        /// <summary>
        /// Deletes child rows before the cache row inside one transaction: responses, then
        /// registrations, then each table's columns followed by the table itself.
        /// </summary>
        public void Deregister(MetaDataDb db, Cache cache)
        {
            using (var transaction = db.BeginTransaction())
            {
                foreach (var response in cache.Responses)
                {
                    db.Responses.Delete(response, transaction);
                }

                foreach (var registration in cache.Registrations)
                {
                    db.Registrations.Delete(registration, transaction);
                }

                foreach (var table in cache.Tables)
                {
                    foreach (var column in table.Columns)
                    {
                        db.Columns.Delete(column, transaction);
                    }
                    db.Tables.Delete(table, transaction);
                }

                db.Caches.Delete(cache, transaction);
                transaction.Commit();

                // The data file is deleted only after Commit returns, so an exception during the
                // row deletes leaves the file in place.
                FileManager.DeleteCacheFile(cache.DataFile);
            }
        }

        /// <summary>
        /// Deregisters each of the agent's caches, each in its own transaction, then deletes the
        /// agent row; an exception midway leaves the earlier caches already removed.
        /// </summary>
        public void Destroy(MetaDataDb db, Agent agent)
        {
            var caches = db.Caches.ReadAllForAgent(agent);
            foreach (var c in caches)
            {
                Deregister(db, c);
            }
            db.Agents.Delete(agent);
        }

        /// <summary>
        /// Agents are compared by user name, not Id, so every agent whose user name differs is
        /// destroyed together with its caches and files.
        /// </summary>
        public void DestroyAllOtherAgents(MetaDataDb db, Agent agent)
        {
            var agents = db.Agents.Read();
            foreach (var a in agents)
            {
                if (agent.UserName != a.UserName)
                {
                    Destroy(db, a);
                }
            }
        }


        /// <summary>
        /// Validates the URL and appends the encoded query. A relative URL is accepted only when
        /// the agent has a base URL, and it is stored relative rather than combined with that base.
        /// </summary>
        private string prepareUrl(Agent agent, string url, object query)
        {
            if (!Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute))
            {
                throw new ArgumentException("must be a valid url", nameof(url));
            }
            var uri = new Uri(url, UriKind.RelativeOrAbsolute);

            if (!uri.IsAbsoluteUri && string.IsNullOrEmpty(agent.BaseUrl))
            {
                throw new ArgumentException("must supply a base url to use a relative address", nameof(url));
            }
            // OriginalString keeps the text exactly as given instead of Uri's normalized form.
            url = uri.OriginalString;

            url += parseQuery(query);

            return url;
        }

        /// <summary>
        /// Turns the public properties of any object into a query string, so every property value
        /// must be a non-null string or an ArgumentException is thrown. Example: new { q = "a b", n
        /// = "1" } yields "?" followed by q=a%20b and n=1 joined with "&amp;". An object with no
        /// properties yields just "?".
        /// </summary>
        private string parseQuery(object query)
        {
            if (query == null)
            {
                return "";
            }
            
            var parsedQuery = new Dictionary<string,string>();
            PropertyInfo[] properties = query.GetType().GetProperties();
            foreach (var property in properties) {
                var prop = property.GetValue(query);
                if (prop is string)
                {
                    parsedQuery[property.Name] = prop as string;
                } else
                {
                    throw new ArgumentException("query parameters must be strings", nameof(query));
                }
            }

            var parts = new List<string>();
            foreach (var param in parsedQuery)
            {
                var part = string.Format("{0}={1}", Uri.EscapeDataString(param.Key), Uri.EscapeDataString(param.Value));
                parts.Add(part);
            }
            var queryStr = string.Join("&", parts);

            return "?" + queryStr;
        }
    }
}
