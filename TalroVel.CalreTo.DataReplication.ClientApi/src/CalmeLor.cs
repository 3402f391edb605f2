using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Facades;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services;
using TalroVel.CalreTo.DataReplication.Messages;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace TalroVel.CalreTo.DataReplication.ClientApi
{
    /// <summary>
    /// Entry point that hands out one DataAgent per username, all sharing a single config,
    /// database, file cache and requestor.
    /// </summary>
    public class CalmeLor
    {
        /// <summary>
        /// Backs the static Agent and Agents methods; it is built with the default data folder.
        /// </summary>
        static Lazy<CalmeLor> Singleton = new Lazy<CalmeLor>();

        private readonly Config Config;
        private readonly DBMS DBMS;
        private readonly RegistrationService RegistrationService;
        private readonly Requestor Requestor;
        private readonly CacheFileManager FileManager;
        private readonly SyncBackgroundRunner SyncBackgroundRunner;

        /// <summary>
        /// Using this constructor will use the default data folder for your application type. This is the preferred constructor.
        /// </summary>
        public CalmeLor() : this(null)
        {
        }

        /// <summary>
        /// Keyed by username; an agent is replaced when a different, non-empty baseUrl is asked
        /// for.
        /// </summary>
        ConcurrentDictionary<string, DataAgent> agents = new ConcurrentDictionary<string, DataAgent>();

        /// <summary>
        /// Using this constructor will use the specified data folder. You should use the default constructor unless required by your application.
        /// </summary>
        public CalmeLor(string dataFolder)
        {
            Config = new Config(dataFolder);
            FileManager = new CacheFileManager(Config);
            DBMS = new DBMS(FileManager);
            // The metadata database is initialized before any service that uses it is built.
            MetaDataDb.Initialize(DBMS);

            var credsService = new EncryptedCredentialsService();
            var miAuth = new RequestMiAuthenticator(credsService);
            var memAuth = new RequestMEMPassThroughAuthenticator(credsService);
            // The same authenticator instances are shared by the requestor, the response processor
            // and the registration service.
            var authenticators = new IRequestAuthenticator[] { miAuth, memAuth };

            var builder = new SqlCommandBuilder();
            var merges = new MergeService(builder);

            var cachedb = new CacheDatabaseUpdater(DBMS, merges, FileManager);
            var json = new CacheJsonUpdater(FileManager);
            var file = new CacheFileUpdater(FileManager);
            // ResponseProcessor uses the first updater that can handle a reply, so the database
            // updater takes precedence over JSON, and JSON over plain files.
            var updaters = new IResourceDataUpdater[] { cachedb, json, file }; // order here is priority

            var responseLogger = new ResponseLogger();
            var responseProcessor = new ResponseProcessor(updaters, authenticators, responseLogger);

            Requestor = new Requestor(authenticators, responseProcessor);

            RegistrationService = new RegistrationService(Config, authenticators, FileManager);

            // Registered caches are polled in the background at their interval.
            SyncBackgroundRunner = new SyncBackgroundRunner(Config, DBMS, new SyncService(new SyncScheduler(), Requestor));
            SyncBackgroundRunner.Run(new UpdateContext { Background = true });
        }

        /// <summary>
        /// username: The username (perhaps an email address or phone number) for which you want an isolated DataAgent. You may choose to store this locally so that you can create agents for the last signed in user quickly.
        /// baseUrl: The baseUrl of the web service that agent will connect to. Each backend you are using must have a unique cache folder. You can use the default value in the PhysicianAppInfo static class, or your app can store this locally.
        /// memAuthToken: The auth token for the pass-through service, which acts as an OAuth proxy.
        /// </summary>
        public IDataAgent CustomAgent(string username, string baseUrl = null, string memAuthToken = null)
        {
            if (username == null)
                throw new ArgumentNullException(nameof(username));

            return upsertAgent(username, baseUrl, memAuthToken);
        }

        private DataAgent upsertAgent(string username, string baseUrl, string memAuthToken)
        {
            DataAgent existing;
            // A null or empty baseUrl reuses the existing agent whatever its BaseUrl is; a
            // different, non-empty one builds a new agent that overwrites the old entry.
            if (!agents.TryGetValue(username, out existing) || (!string.IsNullOrEmpty(baseUrl) && existing.BaseUrl != baseUrl))
            {
                existing = createAgent(username, baseUrl, memAuthToken);
                agents[username] = existing;
            }

            // An empty token never clears a stored one, so agents keep the last token given.
            if (!string.IsNullOrEmpty(memAuthToken))
                existing.MEMAuthToken = memAuthToken;

            return existing;
        }

        private DataAgent createAgent(string username, string baseUrl, string memAuthToken)
        {
            // The agent receives the shared dictionary itself, so it can see other agents or
            // change the set of agents.
            return new DataAgent(username, baseUrl, memAuthToken, Config, FileManager, DBMS, RegistrationService, Requestor, agents);
        }

        /// <summary>
        /// Returns a data agent for each user that has cached DataAgent.LocalData. Each DataAgent in the list will have a unique Username, and a BaseUrl that matches the one used by the user. Each agent will have the last MEMAuthToken given to CalmeLor, if any was given.
        /// </summary>
        public IEnumerable<IDataAgent> CustomAgents()
        {
            using (var db = new MetaDataDb(DBMS))
            {
                // Passing a null token keeps each agent's existing token; ToList runs the upserts
                // before the database is disposed.
                return db.Agents.Read().Select(agent => upsertAgent(agent.UserName, agent.BaseUrl, null)).ToList();
            }
        }

        /// <summary>
        /// Username: The username (perhaps an email address or phone number) for which you want an isolated DataAgent. You may choose to store this locally so that you can create agents for the last signed in user quickly
        /// </summary>
        public static IDataAgent Agent(string username, string baseUrl = null)
        {
            return Agent(username, baseUrl, null);
        }

        /// <summary>
        /// username: The username (perhaps an email address or phone number) for which you want an isolated DataAgent. You may choose to store this locally so that you can create agents for the last signed in user quickly.
        /// baseUrl: The baseUrl of the web service that agent will connect to. Each backend you are using must have a unique cache folder. You can use the default value in the PhysicianAppInfo static class, or your app can store this locally.
        /// memAuthToken: The auth token for the pass-through service, which acts as an OAuth proxy.
        /// </summary>
        public static IDataAgent Agent(string username, string baseUrl, string memAuthToken)
        {
            return Singleton.Value.CustomAgent(username, baseUrl, memAuthToken);
        }

        /// <summary>
        /// Returns: A data agent for each user that has cached data, from the shared instance. Each agent will have the last MEMAuthToken given to CalmeLor, if any was given.
        /// </summary>
        public static IEnumerable<IDataAgent> Agents()
        {
            return Singleton.Value.CustomAgents();
        }
    }
}
