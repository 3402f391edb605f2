using System;
using System.IO;

namespace TalroVel.MiForms
{
    public static class TempFileHandler
    {
        private static string _tempRoot;

        /// <summary>
        /// Generate a unique, random and session dependent temp root path.
        /// </summary>
        private static void SetTempRoot()
        {
            // A new folder is created when none has been set or the previous one was deleted
            // since.
            if (string.IsNullOrEmpty(_tempRoot) || !Directory.Exists(_tempRoot))
            {
                _tempRoot = Path.GetTempPath();

                try
                {
                    _tempRoot = Path.Combine(_tempRoot, "MFC");
                    // Each process gets its own GUID subfolder under MFC, so RemoveTempFiles
                    // deletes only this session's files.
                    _tempRoot = Path.Combine(_tempRoot, Guid.NewGuid().ToString());                    
                    Directory.CreateDirectory(_tempRoot);
                }
                catch (Exception)
                {
                    // If we can't create the directory for whatever reason, fall back to the user temp folder.
                    _tempRoot = Path.GetTempPath();
                }
            }
        }

        /// <summary>
        /// Get a temp file name
        /// </summary>
        public static string GetTempFileName(string fileExtension)
        {
            SetTempRoot();

            // The folder is recreated in case something removed it after SetTempRoot checked it.
            Directory.CreateDirectory(_tempRoot);

            // The GUID names make collisions unlikely, and the file itself is not created here;
            // fileExtension should include its leading dot.
            return Path.Combine(_tempRoot, Guid.NewGuid().ToString() + fileExtension);
        }

        /// <summary>
        /// Get a temp file name
        /// </summary>
        public static string GetTempFileName()
        {
            return GetTempFileName(".tmp");
        }

        internal static void RemoveTempFiles()
        {
            if (!string.IsNullOrEmpty(_tempRoot) && _tempRoot != Path.GetTempPath())
            {
                try
                {
                    // Cleanup errors such as locked files are ignored.
                    Directory.Delete(_tempRoot, true);
                }
                catch
                {
                }
            }
        }
    }
}
