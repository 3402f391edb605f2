/*
 * Manages the on-disk files behind each cache. Cache records hold file names relative to the
 * configured data folder, and AbsolutePath resolves them while leaving rooted paths unchanged. To
 * replace a file, call PreserveCacheFile to move the current file into the temp folder. Then call
 * either DiscardPreservedDataFile once the new content is in place, or RollbackPreservedDataFile
 * to move the old file back.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using System;
using System.IO;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    public class CacheFileManager
    {
        private readonly Config Config;

        public CacheFileManager(Config config)
        {
            Config = config;
        }

        /// <summary>
        /// Creates an empty file with a random name in the data folder and returns the relative
        /// name; any type other than Database or Json gets a .txt extension.
        /// </summary>
        public string CreateCacheFile(DataType type)
        {
            var filename = Path.GetRandomFileName();
            if (type == DataType.Database)
            {
                filename += ".sqlite";
            }
            else if (type == DataType.Json)
            {
                filename += ".json";
            }
            else
            {
                filename += ".txt";
            }

            var absFilename = AbsolutePath(filename);
            // File.Create returns an open stream, and disposing it releases the handle so that
            // later code can open or move the file.
            File.Create(absFilename).Dispose();

            return filename;
        }

        public string AbsolutePath(string filename)
        {
            if (filename == null)
            {
                throw new ArgumentException("Filename cannot be null");
            }
            // Rooted paths, such as those returned by PreserveCacheFile, are returned unchanged.
            if (!Path.IsPathRooted(filename))
            {
                filename = Path.Combine(Config.DataFolder, filename);
            }
            return filename;
        }

        public bool HasContent(string cacheFile)
        {
            var absFilename = AbsolutePath(cacheFile);
            var absFileInfo = new FileInfo(absFilename);

            // A missing file and a zero-length file both count as having no content.
            return absFileInfo.Exists && absFileInfo.Length > 0;
        }

        public void DeleteCacheFile(string cacheFile)
        {
            string absFilename = AbsolutePath(cacheFile);
            if (File.Exists(absFilename))
            {
                File.Delete(absFilename);
            }
        }

        /// <summary>
        /// Returns the temp path the file was moved to, or null if no file existed; the discard and
        /// rollback methods both accept that null.
        /// </summary>
        public string PreserveCacheFile(string cacheFile)
        {
            string absFilename = AbsolutePath(cacheFile);
            if (File.Exists(absFilename))
            {
                var tempFilename = Path.Combine(Config.TempFolder, Path.GetRandomFileName());
                File.Move(absFilename, tempFilename);
                return tempFilename;
            }
            return null;
        }

        public void DiscardPreservedDataFile(string preservedFile)
        {
            if (preservedFile != null && File.Exists(preservedFile))
            {
                File.Delete(preservedFile);
            }
        }

        public void RollbackPreservedDataFile(string cacheFile, string preservedFile)
        {
            if (preservedFile != null && File.Exists(preservedFile))
            {
                var absFilename = AbsolutePath(cacheFile);
                // The current file is deleted first because File.Move throws when the destination
                // already exists.
                if (File.Exists(absFilename))
                {
                    File.Delete(absFilename);
                }
                File.Move(preservedFile, absFilename);
            }
        }
    }
}
