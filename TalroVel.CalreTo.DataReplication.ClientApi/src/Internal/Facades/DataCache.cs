/*
 * Presents one stored cache record through the IDataCache interface, reading its metadata straight
 * from the Cache model and its content from the cached data file. Sync opens a MetaDataDb over the
 * shared DBMS for a single request and hands it, the Cache and the ambient auth context to
 * Requestor. The content accessors first check the record's DataType and throw ArgumentException
 * on a mismatch. They then resolve the data file path through CacheFileManager. The only state
 * held is the five references supplied to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using Newtonsoft.Json;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Facades
{
    public class DataCache : IDataCache
    {
        private readonly Cache Cache;
        private readonly DBMS DBMS;
        private readonly Requestor Requestor;
        private readonly CacheFileManager DataFileService;
        private readonly AmbientAuthContext AmbientAuthContext;

        public DataCache(Cache resource, DBMS dbms, Requestor requestor,
            CacheFileManager dataFileService, AmbientAuthContext ambientAuthContext)
        {
            Cache = resource;
            DBMS = dbms;
            Requestor = requestor;
            DataFileService = dataFileService;
            AmbientAuthContext = ambientAuthContext;
        }

        public string Name => Cache.Name;

        public string Url => Cache.Url;

        public DataType Type => Cache.DataType;

        public DateTime? LastSyncDate => Cache.SyncDate;

        public DateTime? LastModifiedDate => Cache.LastModifiedDate;

        public IEnumerable<IDataResponse> Responses => Cache.Responses.Cast<IDataResponse>();

        public IEnumerable<IRegistration> Registrations => Cache.Registrations.Cast<IRegistration>();

        /// <summary>
        /// Picks the newest response by Date, skipping ErrorRequestFailed entries; Where keeps the
        /// sorted order, so the first match is the latest usable one, and the result is null when
        /// there are no responses or every one failed.
        /// </summary>
        public IDataResponse LastResponse => Cache.Responses
            .OrderByDescending(r => r.Date)
            .Where(r => r.Status != DataResponseStatus.ErrorRequestFailed)
            .FirstOrDefault();

        /// <summary>
        /// The await sits inside the using block, so the metadata database stays open until the
        /// request finishes and is disposed afterwards, even when the request throws.
        /// </summary>
        public async Task<IDataResponse> Sync()
        {
            using (var metaDb = new MetaDataDb(DBMS))
            {
                return await Requestor.PerformRequest(metaDb, Cache, AmbientAuthContext, null);
            }
        }

        public SQLiteConnection GetDbConnection()
        {
            if (Cache.DataType != DataType.Database)
                throw new ArgumentException("Resource must be a database resource");

            // The connection is opened fresh on each call and is not disposed here, so the caller
            // is responsible for closing it.
            return DBMS.Open(Cache.DataFile, true);
        }

        public string GetFile()
        {
            if (Cache.DataType != DataType.File)
                throw new ArgumentException("Resource must be a file resource");

            string cachePath = DataFileService.AbsolutePath(Cache.DataFile);
            return File.ReadAllText(cachePath);
        }

        public T GetJson<T>()
        {
            if (Cache.DataType != DataType.Json)
                throw new ArgumentException("Resource must be a JSON resource");

            string cachePath = DataFileService.AbsolutePath(Cache.DataFile);
            string fileContent = File.ReadAllText(cachePath);
            // An empty file returns default(T), which is null for reference types and 0 for int,
            // instead of reaching the deserializer; content made only of whitespace is not caught
            // by this check.
            if (string.IsNullOrEmpty(fileContent))
                return default(T);

            return JsonConvert.DeserializeObject<T>(fileContent);
        }

        /// <summary>
        /// Unlike the content accessors, this does no DataType check and resolves the path for any
        /// kind of resource.
        /// </summary>
        public string GetCachePath()
        {
            return DataFileService.AbsolutePath(Cache.DataFile);
        }
    }
}
