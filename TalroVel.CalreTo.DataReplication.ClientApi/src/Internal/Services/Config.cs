/*
 * Supplies the client's data and temp folders and its poll interval bounds. Both folder getters
 * create their directory on every read, and every property is virtual, so a subclass can replace
 * any of them.
 */
using System;
using System.IO;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services {

    public class Config {

        private readonly string _DataFolder;

        public Config() : this(null) { }

        /// <summary>
        /// A null folder selects the CalmeLor folder under local application data. A relative path
        /// throws.
        /// </summary>
        public Config(string dataFolder) {
            // A null path skips this check and takes the default below.
            if ((null != dataFolder) && (! Path.IsPathRooted(dataFolder))) {
                throw new ArgumentException("Path must be absolute", nameof(dataFolder));
            }

            _DataFolder = dataFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CalmeLor");
        }

        public virtual string DataFolder {
            get {
                // CreateDirectory does nothing when the folder exists, so this ensures the folder
                // and returns its full path.
                return Directory.CreateDirectory(_DataFolder).FullName;
            }
        }

        public virtual string TempFolder {
            get {
                // This combines with the stored path rather than DataFolder; CreateDirectory also
                // makes any missing parent folders.
                string folder = Path.Combine(_DataFolder, "Temp");
                return Directory.CreateDirectory(folder).FullName;
            }
        }

        public virtual TimeSpan MinPollInterval {
            get {
                return new TimeSpan(1, 0, 0); // 1 hours;
            }
        }

        /// <summary>
        /// The bounds are fixed at one and six hours.
        /// </summary>
        public virtual TimeSpan MaxPollInterval {
            get {
                return new TimeSpan(6, 0, 0); // 6 hours;
            }
        }
    }
}
