/*
 * Writes a downloaded HTTP body into a cache's data file, keeping the previous file aside until
 * the copy finishes so that a failure can restore it. CacheFileUpdater handles caches of
 * DataType.File. CacheJsonUpdater handles DataType.Json: it first parses the body as JSON, rejects
 * it with ErrorBadMessage if parsing fails, and otherwise goes through the same write path. The
 * status returned is FullUpdate if the data file already had content and Create if it did not.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    public class CacheFileUpdater : IResourceDataUpdater
    {
        private readonly CacheFileManager FileManager;

        public CacheFileUpdater(CacheFileManager fileManager)
        {
            FileManager = fileManager;
        }

        public virtual bool CanHandle(Cache cache, string contentType)
        {
            return cache.DataType == DataType.File;
        }

        public virtual async Task<DataResponseStatus> Update(MetaDataDb db, Cache cache, string contentType, HttpContent httpContent)
        {
            using (var inputStream = await httpContent.ReadAsStreamAsync())
            {
                string oldFilePath = null;

                try
                {
                    var dataFile = cache.DataFile;
                    // Taken before the existing file is preserved and overwritten, because it is
                    // what decides between FullUpdate and Create at the end.
                    var hasContent = FileManager.HasContent(dataFile);

                    oldFilePath = FileManager.PreserveCacheFile(dataFile);
                    var cachePath = FileManager.AbsolutePath(dataFile);
                    using (var output = File.OpenWrite(cachePath))
                    {
                        await inputStream.CopyToAsync(output);
                    }
                    // Only reached once the copy has completed, so the preserved file is dropped
                    // only after the new data is fully written.
                    FileManager.DiscardPreservedDataFile(oldFilePath);

                    return (hasContent) ? DataResponseStatus.FullUpdate : DataResponseStatus.Create;
                }
                catch (Exception)
                {
                    // oldFilePath is still null if the failure came before or inside
                    // PreserveCacheFile, and in that case the rollback receives null. The
                    // exception is rethrown so the caller still sees the failure.
                    FileManager.RollbackPreservedDataFile(cache.DataFile, oldFilePath);
                    throw;
                }
            }
        }
    }

    public class CacheJsonUpdater : CacheFileUpdater
    {
        public CacheJsonUpdater(CacheFileManager dataFileService)
            : base(dataFileService)
        {}

        public override bool CanHandle(Cache cache, string contentType)
        {
            return cache.DataType == DataType.Json;
        }

        public override async Task<DataResponseStatus> Update(MetaDataDb db, Cache cache, string contentType, HttpContent httpContent)
        {
            string contentString = null;

            contentString = await httpContent.ReadAsStringAsync();

            try
            {
                // attempt to deserialize response
                JsonConvert.DeserializeObject<object>(contentString);
            }
            catch (Exception)
            {
                // Any parse failure becomes ErrorBadMessage. The parsed value itself is discarded,
                // because this step only validates the content before the file write.
                throw new ResponseException(DataResponseStatus.ErrorBadMessage, "Content is not valid JSON");
            }

            return await base.Update(db, cache, contentType, httpContent);
        }
    }
}
