/*
 * Applies a downloaded payload to the local SQLite file of a database-type cache. Update buffers
 * the HTTP body as text and picks a message type from the content type. A schema-plus-data payload
 * rewrites the table and column metadata and rebuilds the user database; a full payload or an
 * incremental delta is merged into the existing tables. Each path writes through MergeService
 * inside a transaction, and the returned DataResponseStatus tells the caller which path ran.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.Messages;
using Newtonsoft.Json;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    public class CacheDatabaseUpdater : IResourceDataUpdater
    {
        private readonly DBMS DBMS;
        private readonly MergeService MergeService;
        private readonly CacheFileManager FileManager;
        /// <summary>
        /// This array is not read anywhere; Update compares against literal content
        /// types instead.
        /// </summary>
        private static string[] dbMimeTypes = { "x-mienterprise/full+schema", "x-mienterprise/full", "x-mienterprise/full" };

        public CacheDatabaseUpdater(DBMS dbms, MergeService merge, CacheFileManager fileManager)
        {
            DBMS = dbms;
            MergeService = merge;
            FileManager = fileManager;
        }

        /// <summary>
        /// Selection depends on the cache's DataType alone; contentType is ignored here and only
        /// checked in Update.
        /// </summary>
        public bool CanHandle(Cache cache, string contentType)
        {
            return cache.DataType == DataType.Database;
        }

        public async Task<DataResponseStatus> Update(MetaDataDb db, Cache cache, string contentType, HttpContent httpContent)
        {
            // The whole body is read before the content type is examined, so an unsupported type
            // is still read in full before the ResponseException.
            var messageBody = await httpContent.ReadAsStringAsync();

            if (contentType == "x-mienterprise/full+schema")
            {
                var message = JsonConvert.DeserializeObject<ResourceDataPlusSchema>(messageBody);
                processTotal(db, cache, message);
                return DataResponseStatus.Create;
            }
            else if (contentType == "x-mienterprise/full")
            {
                var message = JsonConvert.DeserializeObject<ResourceData>(messageBody);
                processFull(cache, message);
                return DataResponseStatus.FullUpdate;
            }
            else if (contentType == "x-mienterprise/incremental")
            {
                var message = JsonConvert.DeserializeObject<ResourceDelta>(messageBody);
                processDelta(cache, message);
                return DataResponseStatus.IncrementalUpdate;
            }
            else
                throw new ResponseException(DataResponseStatus.ErrorBadMessage, $"Unsupported contentType: {contentType}");
        }

        private void processTotal(MetaDataDb meta, Cache cache, ResourceDataPlusSchema message)
        {
            // Each store gets its own transaction, and neither is committed until the schema
            // rewrite, initialization and merge have all succeeded. A transaction disposed without
            // Commit is rolled back.
            using (var metaTrans = meta.BeginTransaction())
            using (var userDb = DBMS.Open(cache.DataFile))
            using (var userTrans = userDb.BeginTransaction())
            {
                // Save for recovery
                var oldTables = new List<DbTable>(cache.Tables);
                
                // oldTables copies the references held by cache.Tables, so the catch block
                // restores which DbTable objects the cache holds, not their contents.
                try
                {
                    // Update metadata
                    if(Monitor.TryEnter(cache.Tables, TimeSpan.FromSeconds(60)))
                    {
                        // The lock on cache.Tables is held for the whole metadata rewrite, so
                        // other code locking the same list waits for it. Waiting longer than 60
                        // seconds throws instead.
                        try
                        {
                            // Column records are deleted before their table, all within metaTrans.
                            foreach (var table in cache.Tables)
                            {
                                foreach (var column in table.Columns)
                                    meta.Columns.Delete(column, metaTrans);
                                meta.Tables.Delete(table, metaTrans);
                            }
                            cache.Tables.Clear();

                            // New tables from schema
                            foreach (var tableSchema in message.Schema.Tables)
                            {
                                var newTable = new DbTable
                                {
                                    ResourceId = cache.Id,
                                    Name = tableSchema.Name
                                };
                                // Create must assign newTable.Id, since the column records built
                                // below copy it as their TableId.
                                meta.Tables.Create(newTable, metaTrans);
                                cache.Tables.Add(newTable);
                                
                                for (var i = 0; i < tableSchema.Columns.Count(); i++)
                                {
                                    // Order is the column's position in the schema message, which
                                    // SqlCommandBuilder sorts by for parameters and key lists; a
                                    // schema listing id, name, value gets orders 0, 1, 2.
                                    var column = tableSchema.Columns.ElementAt(i);
                                    var newColumn = new DbColumn
                                    {
                                        TableId = newTable.Id,
                                        Name = column.Name,
                                        Type = column.Type,
                                        Key = column.Key,
                                        Order = i
                                    };
                                    meta.Columns.Create(newColumn, metaTrans);
                                    newTable.Columns.Add(newColumn); // Should be in proper order here
                                }
                            }
                        }
                        finally
                    {
                        Monitor.Exit(cache.Tables);
                    }
                }
                else
                    throw new Exception("Timeout while waiting to update resource schema data");
                    
                    // Update the DB
                    MergeService.InitializeDatabase(cache, userDb, userTrans, 30);
                    // The merge runs against the schema just written to cache.Tables, on the same
                    // userDb transaction that created the tables.
                    MergeService.Merge(cache, userDb, message.Data, userTrans, 30);

                    // Pass both transactions
                    metaTrans.Commit();
                    // Metadata commits first, and the user data transaction commits after it.
                    userTrans.Commit();
                }
                catch (Exception)
                {
                    // Puts back the table list held before the rewrite, then rethrows the original
                    // exception to Update's caller.
                    cache.Tables.Clear();
                    cache.Tables.AddRange(oldTables);
                    throw;
                }
            }
        }

        private void processFull(Cache cache, ResourceData message)
        {
            // Full and delta payloads reuse the existing schema in cache.Tables and touch only the
            // data file, committing once the merge returns.
            using (var db = DBMS.Open(cache.DataFile))
            using (var transaction = db.BeginTransaction())
            {
                MergeService.Merge(cache, db, message, transaction, 30);
                transaction.Commit();
            }
        }

        private void processDelta(Cache cache, ResourceDelta message)
        {
            // Same shape as processFull; only the message type handed to Merge differs.
            using (var db = DBMS.Open(cache.DataFile))
            using (var transaction = db.BeginTransaction())
            {
                MergeService.Merge(cache, db, message, transaction, 30);
                transaction.Commit();
            }
        }
    }
}
