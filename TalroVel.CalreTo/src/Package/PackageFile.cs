using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Drawing;
using System.IO.Compression;
using System.Xml.Schema;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using TalroVel.CalreTo.Package;
using TalroVel.CalreTo.Exceptions;
using TalroVel.CalreTo.Server.ServerInterface.FormAPI;

namespace TalroVel.CalreTo.Package
{
    /// <summary>
    /// This class represents all CalreTo package files.  These files are the delivery mechanism for HTML5 applications to the CalreTo platform
    /// </summary>
    public class PackageFile
    {
        //
        // The known file path locations within the app package directory structure
        //
        public const string APPINFO_PATH            = "appInfo/";
        public const string ICON_PATH               = "appInfo/icons/";
        public const string SPLASHSCREEN_PATH       = "appInfo/splash/";

        public const string APPINFO_FILENAME        = "appInfo.xml";

        public const string MANIFEST_PATH           = "appInfo/build";
        public const string MANIFEST_FILENAME       = "manifest.xml";

        public const string HYBRID_PATH             = "hybrid";
        public const string HYBRID_UI_PATH          = "hybrid/ui";
        public const string HYBRID_CODE_PATH        = "hybrid/js";

        public const string DOTNET_PATH             = "net";
        public const string DOTNET_SERVER_PATH      = "net/server";
        public const string DOTNET_SERVER_ASSEMBLY_FILE = "calreto.dll";

        public const string MIFORMS_PATH            = "miforms";
        public const string MIFORMS_IMAGES_PATH     = "miforms/images";
        public const string MIFORMS_JSON_PATH       = "miforms/json";
        public const string MIFORMS_MFT_PATH        = "miforms/mft";
        public const string MIFORMS_ATTACHMENT_PATH = "miforms/attachments";
        public const string MIFORMS_SVG_PATH        = "miforms/svg";

        //
        // The known private and public key pair used for signing files
        //
        private const string PUBLICKEY_XML = @"<RSAKeyValue><Modulus>inRejtAj6t3KRNlB1koGMB21TKR+5pJqc4uIpAwQZQNJFZWO/lrDNiPgpfLCcE6dvRuVv3Qkt+sZZpbzSXTQkaGVjINvqdVTGFIwKkvrnqMSmlWZOgSbPVjY1tsOGY4fQRb8Pu/R8C0td7QRJoYNJpK5SPFZOrSTewxGSWSlcV8=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private const string PRIVATEKEY_XML = @"PRIVATE_KEY_XML_PLACEHOLDER";

		//
		// Private Instance Variables
		//
        private string  _workingFolder;

        /// <summary>
        /// Package file format
        /// </summary>
        public PackageFileFormat PackageFormat
        {
            get
            {
                return _packageFormat;
            }

            internal set
            {
                _packageFormat = value;
            }
        }
        private PackageFileFormat _packageFormat = new PackageFileFormat("1.0");

        /// <summary>
        /// App User ID
        /// </summary>
        public string AppID
        {
            get
            {
                return _appId;
            }

            set
            {
                _appId = value;
            }
        }
        private string _appId = "";

        /// <summary>
        /// App Name
        /// </summary>
        public string AppName
        {
            get
            {
                return _appName;
            }

            set
            {
                _appName = value;
            }
        }
        private string _appName = "";

        /// <summary>
        /// App Publisher
        /// </summary>
        public string AppPublisher
        {
            get
            {
                return _appPublisher;
            }

            set
            {
                _appPublisher = value;
            }
        }
        private string _appPublisher = "";

        /// <summary>
        /// App Version
        /// </summary>
        public AppVersion AppVersion
        {
            get
            {
                return _appVersion;
            }

            set
            {
                _appVersion = value;
            }
        }
        private AppVersion _appVersion = new AppVersion();

        /// <summary>
        /// Net Server Class Attribute
        /// </summary>
        public string NetServerClass
        {
            get
            {
                return _NetServerClass;
            }

            set
            {
                _NetServerClass = value;
            }
        }
        private string _NetServerClass = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public PackageFile()
        {
            _workingFolder = Path.GetTempPath();
            _workingFolder = Path.Combine(_workingFolder, "TalroVel.CalreTo");
            _workingFolder = Path.Combine(_workingFolder, System.Guid.NewGuid().ToString());
            Directory.CreateDirectory(_workingFolder);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~PackageFile()
        {
            //
            // Delete all the files in the working folder as well as the folder itself.
            //
            try
            {
                Directory.Delete(this._workingFolder, true);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// App reference files
        /// </summary>
        public ReadOnlyCollection<AppReferenceFile> ReferenceFiles
        {
            get {
                return _referenceFiles.AsReadOnly();
            }
        }
        private List<AppReferenceFile> _referenceFiles = new List<AppReferenceFile>();

        public AppReferenceFile AddReferenceFile(string sourceFile, string targetFile)
        {
            //
            // make sure all the files are there
            //
            if (String.IsNullOrEmpty(sourceFile) == true)
            {
                throw new ArgumentException("Source file must be specified", "sourceFile");
            }

            if (File.Exists(sourceFile) == false)
            {
                throw new ArgumentException("Source file must exist", "sourceFile");
            }

            if (String.IsNullOrEmpty(targetFile) == true)
            {
                throw new ArgumentException("Target file must be specified", "targetFile");
            }

            //
            // Make sure all the target files are unique
            //
            foreach(AppReferenceFile refFile in ReferenceFiles)
            {
                if (refFile.TargetFile == targetFile)
                {
                    throw new AppReferenceException("Target reference file must be unique");
                }
            }

            //
            // Copy the file into our working folder
            //
            AddFile(sourceFile, targetFile);

            //
            // Create the reference file
            //
            AppReferenceFile referenceFile = new AppReferenceFile();
            referenceFile.SourceFile = sourceFile;
            referenceFile.TargetFile = targetFile;

            //
            // Add it to the list
            //
            _referenceFiles.Add(referenceFile);

            //
            // return the newly created reference file
            //
            return referenceFile;
        }

        public void RemoveReferencedFile(AppReferenceFile referenceFile, bool deleteFile)
        {
            //
            // Make sure the referenced file isn't null
            //
            if (referenceFile == null)
            {
                throw new ArgumentException("Must not be null", "referenceFile");
            }

            //
            // Make sure the referenced file is in the app package
            //
            if (_referenceFiles.Contains(referenceFile) == false)
            {
                throw new ArgumentException("Reference file does not exist in app packge", "referenceFile");
            }

            //
            // Delete the file if requested
            //
            if (deleteFile == true)
            {
                RemoveFile(referenceFile.TargetFile);
            }

            //
            // Remove our refernece from the list
            //
            _referenceFiles.Remove(referenceFile);
        }

        /// <summary>
        /// The files of the app's supported icons
        /// </summary>
        public ReadOnlyCollection<AppIcon> Icons
        {
            get
            {
                return _icons.AsReadOnly();
            }
        }
        private List<AppIcon> _icons = new List<AppIcon>();

        public AppIcon AddIcon(string sourceFile, string targetFile, bool addReferenceFile)
        {
            //
            // Check our copy to parameters
            //
            if (String.IsNullOrEmpty(sourceFile) == true)
            {
                throw new ArgumentException("Source file must be specified", "sourceFile");
            }

            if (File.Exists(sourceFile) == false)
            {
                throw new ArgumentException("Source file must exist", "sourceFile");
            }

            if (String.IsNullOrEmpty(targetFile) == true)
            {
                throw new ArgumentException("Target file must be specified", "targetFile");
            }

            //
            // Make sure none of the dimensions and target file names already exist
            // in our list of icons.
            //
            foreach(AppIcon icon in Icons)
            {
                if (icon.IconFile == (ICON_PATH + targetFile))
                {
                    throw new AppIconException("All icons files must be unique");
                }

            }

            //
            // Create our new icon instance
            //
            AppIcon newIcon = new AppIcon();

            //
            // Save the target path
            //
            newIcon.IconFile = (ICON_PATH + targetFile);

            //
            // Get the dimensions of the icon
            //
            try
            {
                using(Bitmap bmp = new Bitmap(sourceFile))
                {
                    newIcon.Width = bmp.Width;
                    newIcon.Height = bmp.Height;
                }
            }
            catch(Exception ex)
            {
                throw new ArgumentException("Source file must be a valid image", "sourceFile", ex);
            }

            //
            // Make sure the dimensions are unique
            //
            foreach(AppIcon icon in this.Icons)
            {
                if ((icon.Width == newIcon.Width) && (icon.Height == newIcon.Height))
                {
                    throw new AppIconException("Icon width and height must be unique");
                }
            }

            //
            // Add the file to our working folder and add it as a reference file in our manifest
            // if requested
            //
            if (addReferenceFile == true)
            {
                AddReferenceFile(sourceFile, (ICON_PATH + targetFile));
            }
            else
            {
                AddFile(sourceFile, (ICON_PATH + targetFile));
            }

            //
            // Add the icon to our list of icons
            //
            _icons.Add(newIcon);
            return newIcon;
        }

        public void RemoveIcon(AppIcon icon)
        {
            //
            // Make sure it's not null
            //
            if (icon == null)
            {
                throw new ArgumentException("Must not be null", "icon");
            }

            //
            // Make sure it's one of our icons
            //
            if (_icons.Contains(icon) == false)
            {
                throw new ArgumentException("Icon does not exist in the app package", "icon");
            }

            //
            // If the icon is also a an entry in the reference files, then remove it first
            // and delete the icon from disk if one exists
            //
            AppReferenceFile refFile = null;
            foreach(AppReferenceFile refFiles in this.ReferenceFiles)
            {
                if (refFiles.TargetFile == icon.IconFile)
                {
                    refFile = refFiles;
                    break;
                }
            }

            if (refFile != null)
            {
                RemoveReferencedFile(refFile, true);
            }
            else
            {
                RemoveFile(icon.IconFile);
            }

            //
            // Remove the icon
            //
            _icons.Remove(icon);
        }

        #region Splash Screens
        /// <summary>
        /// The files of the app's supported splash screens
        /// </summary>
        public ReadOnlyCollection<AppSplashScreen> SplashScreens
        {
            get
            {
                return _splashScreens.AsReadOnly();
            }
        }
        private List<AppSplashScreen> _splashScreens = new List<AppSplashScreen>();

        public AppSplashScreen AddSplashScreen(string sourceFile, string targetFile, bool addReferenceFile)
        {
            //
            // Check our copy to parameters
            //
            if (String.IsNullOrEmpty(sourceFile) == true)
            {
                throw new ArgumentException("Source file must be specified", "sourceFile");
            }

            if (File.Exists(sourceFile) == false)
            {
                throw new ArgumentException("Source file must exist", "sourceFile");
            }

            if (String.IsNullOrEmpty(targetFile) == true)
            {
                throw new ArgumentException("Target file must be specified", "targetFile");
            }

            //
            // Make sure none of the dimensions and target file names already exist
            // in our list of splash screens.
            //
            foreach(AppSplashScreen splashScreen in this.SplashScreens)
            {
                if (splashScreen.SplashFile == (SPLASHSCREEN_PATH + targetFile))
                {
                    throw new AppSplashScreenException("All splash screen files must be unique");
                }

            }

            //
            // Create our new splash screen instance
            //
            AppSplashScreen newSplash = new AppSplashScreen();

            //
            // Save the target path
            //
            newSplash.SplashFile = (SPLASHSCREEN_PATH + targetFile);

            //
            // Get the dimensions of the splash screen
            //
            try
            {
                using(Bitmap bmp = new Bitmap(sourceFile))
                {
                    newSplash.Width = bmp.Width;
                    newSplash.Height = bmp.Height;
                }
            }
            catch(Exception ex)
            {
                throw new ArgumentException("Source file must be a valid image", "sourceFile", ex);
            }

            //
            // Make sure the dimensions are unique
            //
            foreach(AppSplashScreen splashScreen in this.SplashScreens)
            {
                if ((splashScreen.Width == newSplash.Width) && (splashScreen.Height == newSplash.Height))
                {
                    throw new AppSplashScreenException("Splash screen width and height must be unique");
                }
            }

            //
            // Add the file to our working folder and add it as a reference file in our manifest
            // if requested
            //
            if (addReferenceFile == true)
            {
                AddReferenceFile(sourceFile, (SPLASHSCREEN_PATH + targetFile));
            }
            else
            {
                AddFile(sourceFile, (SPLASHSCREEN_PATH + targetFile));
            }

            //
            // Add the splash screen to our list of splash screens
            //
            _splashScreens.Add(newSplash);
            return newSplash;
        }

        public void RemoveSplashScreen(AppSplashScreen splashScreen)
        {
            //
            // Make sure it's not null
            //
            if (splashScreen == null)
            {
                throw new ArgumentException("Must not be null", "splashScreen");
            }

            //
            // Make sure it's one of our splash screens
            //
            if (_splashScreens.Contains(splashScreen) == false)
            {
                throw new ArgumentException("Splash screen does not exist in the app package", "splashScreen");
            }

            //
            // If the splash screen is also a an entry in the reference files, then remove it first
            // and delete the splash screen from disk if one exists
            //
            AppReferenceFile refFile = null;
            foreach(AppReferenceFile refFiles in this.ReferenceFiles)
            {
                if (refFiles.TargetFile == splashScreen.SplashFile)
                {
                    refFile = refFiles;
                    break;
                }
            }

            if (refFile != null)
            {
                RemoveReferencedFile(refFile, true);
            }
            else
            {
                RemoveFile(splashScreen.SplashFile);
            }

            //
            // Remove the splash screen
            //
            _splashScreens.Remove(splashScreen);
        }

        #endregion

        #region General
        /// <summary>
        /// Adds a file to the app package
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="targetFile"></param>
        public void AddFile(string sourceFile, string targetFile)
        {
            //
            // Make sure all the parameters are passed in
            //
            if (String.IsNullOrEmpty(sourceFile) == true)
            {
                throw new ArgumentException("Source file must be specified", "sourceFile");
            }

            if (File.Exists(sourceFile) == false)
            {
                throw new ArgumentException("Source file must exist", "sourceFile");
            }

            if (String.IsNullOrEmpty(targetFile) == true)
            {
                throw new ArgumentException("Target file must be specified", "targetFile");
            }

            //
            // Get the physical path of the target file
            //
            string fullPath = GetFile(targetFile);

            //
            // Create the directory
            //
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));

            //
            // Copy the file
            //
            File.Copy(sourceFile, fullPath, true);
        }

        /// <summary>
        /// Adds a file to the app package from an array of bytes
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="targetFile"></param>
        public void AddFileFromBytes(byte[] sourceData, string targetFile)
        {
            //
            // Make sure all the parameters are passed in
            //
            if (sourceData == null)
            {
                throw new ArgumentException("Source data must be specified", "sourceData");
            }

            if (String.IsNullOrEmpty(targetFile) == true)
            {
                throw new ArgumentException("Target file must be specified", "targetFile");
            }

            //
            // Get the physical path of the target file
            //
            string fullPath = GetFile(targetFile);

            //
            // Create the directory
            //
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));

            //
            // Write the file
            //
            File.WriteAllBytes(fullPath, sourceData);
        }

        public void AddFileFromString(string sourceString, string targetFile)
        {
            //
            // Make sure all the parameters are passed in
            //
            if (String.IsNullOrEmpty(sourceString) == true)
            {
                throw new ArgumentException("Source data must be specified", "sourceData");
            }

            if (String.IsNullOrEmpty(targetFile) == true)
            {
                throw new ArgumentException("Target file must be specified", "targetFile");
            }

            //
            // Get the physical path of the target file
            //
            string fullPath = GetFile(targetFile);

            //
            // Create the directory
            //
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));

            //
            // Write the file
            //
            File.WriteAllText(fullPath, sourceString);
        }

        /// <summary>
        /// Recursive function to search the working directory for files
        /// </summary>
        /// <param name="fileList">List which will be updated containing all files</param>
        /// <param name="directory">Directory to search</param>
        private void GetFilesInDirectory(List<string> fileList, string directory)
        {
            //
            // First add the files in this directory
            //
            foreach(string file in Directory.GetFiles(directory))
            {
                fileList.Add( file.Replace(this._workingFolder, "").Replace("\\", "/").Substring(1) );
            }

            //
            // Next recurse into all the directories
            //
            foreach(string dir in Directory.GetDirectories(directory))
            {
                GetFilesInDirectory(fileList, dir);
            }
        }

        /// <summary>
        /// Returns an array of all the files in the package file relative to the root directory.
        /// </summary>
        /// <returns>Array of files, or no entries</returns>
        public string[] GetFiles()
        {
            //
            // Create our list of files
            //
            List<string> fileList = new List<string>();

            //
            // Get all the files
            //
            GetFilesInDirectory(fileList, _workingFolder);

            //
            // Return an array
            //
            return fileList.ToArray();
        }

        /// <summary>
        /// Gets the path to a file in the app package
        /// </summary>
        /// <param name="relativeFilePath">Path to file relative to the root</param>
        /// <returns>Path to file on the system</returns>
        public string GetFile(string relativeFilePath)
        {
            //
            // Make sure some was specified
            //
            if (String.IsNullOrEmpty(relativeFilePath) == true)
            {
                throw new ArgumentException("Relative file path must be specified.", "relativeFilePath");
            }

            //
            // Get the physical path of the target file
            //
            return Path.Combine(_workingFolder, relativeFilePath.Replace("/", "\\"));
        }

        /// <summary>
        /// Removes a file from the app package
        /// </summary>
        /// <param name="filePath">Full path to the file in the app package</param>
        public void RemoveFile(string filePath)
        {
            //
            // Make sure some was specified
            //
            if (String.IsNullOrEmpty(filePath) == true)
            {
                throw new ArgumentException("File path must be specified", "filePath");
            }

            //
            // Get the full path to the file
            //
            string fullPath = GetFile(filePath);

            //
            // Delete the file
            //
            File.Delete(fullPath);
        }
        #endregion

        /// <summary>
        /// Creates the app info file within the app package file
        /// </summary>
        private void GenerateAppInfoFile()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                //
                // Create the calreto element (root)
                //
                XmlElement root = xmlDoc.CreateElement("calreTo");
                xmlDoc.AppendChild(root);

                //
                // Create the app meta data in the app info file
                //
                XmlElement element = xmlDoc.CreateElement("packageFormat");
                element.InnerText = this.PackageFormat.ToString();
                root.AppendChild(element);

                element = xmlDoc.CreateElement("appId");
                element.InnerText = this.AppID;
                root.AppendChild(element);

                element = xmlDoc.CreateElement("appName");
                element.InnerText = this.AppName;
                root.AppendChild(element);

                element = xmlDoc.CreateElement("appPublisher");
                element.InnerText = this.AppPublisher;
                root.AppendChild(element);

                element = xmlDoc.CreateElement("appVersion");
                element.InnerText = this.AppVersion.ToString();
                root.AppendChild(element);

                element = xmlDoc.CreateElement("netServerClass");
                element.InnerText = this.NetServerClass.ToString();
                root.AppendChild(element);

                //
                // Add the app icons
                //
                XmlElement icons = xmlDoc.CreateElement("icons");
                root.AppendChild(icons);
                foreach (AppIcon icon in this.Icons)
                {
                    XmlElement iconRoot = xmlDoc.CreateElement("icon");
                    icons.AppendChild(iconRoot);

                    XmlAttribute attrib = xmlDoc.CreateAttribute("width");
                    attrib.Value = icon.Width.ToString();
                    iconRoot.Attributes.Append(attrib);

                    attrib = xmlDoc.CreateAttribute("height");
                    attrib.Value = icon.Height.ToString();
                    iconRoot.Attributes.Append(attrib);

                    XmlElement iconFile = xmlDoc.CreateElement("file");
                    iconRoot.AppendChild(iconFile);
                    iconFile.InnerText = icon.IconFile;
                }

                //
                // Add the app splash screens
                //
                XmlElement splashScreens = xmlDoc.CreateElement("splashScreens");
                root.AppendChild(splashScreens);
                if (this.SplashScreens.Count > 0)
                {
                    foreach (AppSplashScreen splash in this.SplashScreens)
                    {
                        XmlElement splashRoot = xmlDoc.CreateElement("splash");
                        splashScreens.AppendChild(splashRoot);

                        XmlAttribute attrib = xmlDoc.CreateAttribute("width");
                        attrib.Value = splash.Width.ToString();
                        splashRoot.Attributes.Append(attrib);

                        attrib = xmlDoc.CreateAttribute("height");
                        attrib.Value = splash.Height.ToString();
                        splashRoot.Attributes.Append(attrib);

                        XmlElement splashFile = xmlDoc.CreateElement("file");
                        splashRoot.AppendChild(splashFile);
                        splashFile.InnerText = splash.SplashFile;
                    }
                }

                //
                // Add the reference files
                //
                XmlElement refFiles = xmlDoc.CreateElement("referencedFiles");
                root.AppendChild(refFiles);
                if (this.ReferenceFiles.Count > 0)
                {
                    foreach (AppReferenceFile refFile in this.ReferenceFiles)
                    {
                        XmlElement refNode = xmlDoc.CreateElement("referencedFile");
                        refFiles.AppendChild(refNode);

                        XmlElement sourceNode = xmlDoc.CreateElement("source");
                        refNode.AppendChild(sourceNode);
                        sourceNode.InnerText = refFile.SourceFile;

                        XmlElement targetNode = xmlDoc.CreateElement("target");
                        refNode.AppendChild(targetNode);
                        targetNode.InnerText = refFile.TargetFile;
                    }
                }

                //
                // Determine our app info path
                //
                string appInfo = Path.Combine(this._workingFolder, APPINFO_PATH.Replace("/", "\\"));
                appInfo = Path.Combine(appInfo, APPINFO_FILENAME);

                //
                // Ensure the directory exists
                //
                Directory.CreateDirectory(Path.GetDirectoryName(appInfo));

                //
                // Save the app info file
                //
                xmlDoc.Save(appInfo);
            }
            catch (Exception ex)
            {
                throw new AppPackageFileException("Could not generate app info file", ex);
            }
        }

        /// <summary>
        /// Returns an SHA1 hash of the specified file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private byte[] GetFileSha1Hash(string file)
        {
            using(FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                using(SHA1CryptoServiceProvider sha1Provider = new SHA1CryptoServiceProvider())
                {
                    return sha1Provider.ComputeHash(fileStream);
                }
            }
        }

        /// <summary>
        /// Creates a signature of the specified file based on the
        /// current private key
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private string GenerateSignature(string file)
        {
            using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider())
            {
                byte[] signedData;

                rsaProvider.FromXmlString(PRIVATEKEY_XML);
                signedData = rsaProvider.SignHash(GetFileSha1Hash(file), CryptoConfig.MapNameToOID("SHA1"));

                return Convert.ToBase64String(signedData);
            }
        }

        /// <summary>
        /// Recursive method to add the files from a directory into the manifest file being created
        /// </summary>
        /// <param name="xmlDoc">The manifest file being created</param>
        /// <param name="manifestElement">The element in the manifest file to add files to (first call should be the "calreToManifest" element)</param>
        /// <param name="directory">The directory to add files from</param>
        private void ProcessDirectoryForManifest(XmlDocument xmlDoc, XmlElement manifestElement, string directory)
        {
            //
            // Add the file entries for the files in the directory
            //
            foreach (string file in Directory.GetFiles(directory))
            {
                XmlElement fileNode = xmlDoc.CreateElement("file");
                manifestElement.AppendChild(fileNode);

                XmlElement nameNode = xmlDoc.CreateElement("name");
                fileNode.AppendChild(nameNode);

                nameNode.InnerText = file.Replace(this._workingFolder, "").Replace("\\", "/").Substring(1);

                XmlElement sha1Node = xmlDoc.CreateElement("sha1Signature");
                fileNode.AppendChild(sha1Node);
                sha1Node.InnerText = GenerateSignature(file);

                XmlElement dateValidatedNode = xmlDoc.CreateElement("dateValidated");
                fileNode.AppendChild(dateValidatedNode);
                dateValidatedNode.InnerText = FormInterface.ToISO8601(DateTime.Now);
            }

            //
            // Recurse in to each subdirectory
            //
            foreach(string dir in Directory.GetDirectories(directory))
            {
                ProcessDirectoryForManifest(xmlDoc, manifestElement, dir);
            }
        }

        /// <summary>
        /// Generates the app info manifest file within the app pacakge file
        /// </summary>
        private void GenerateManifest()
        {
            try
            {
                //
                // Determine our manifest path
                //
                string manifestPath = Path.Combine(this._workingFolder, MANIFEST_PATH.Replace("/", "\\"));
                manifestPath = Path.Combine(manifestPath, MANIFEST_FILENAME);

                //
                // Ensure the directory exists and the manifest file does not exist at the very least
                //
                Directory.CreateDirectory(Path.GetDirectoryName(manifestPath));
                if (File.Exists(manifestPath))
                {
                    File.Delete(manifestPath);
                }

                //
                // Create a new XML document for our manifest
                //
                XmlDocument xmlDoc = new XmlDocument();

                //
                // Create the calreto element (root)
                //
                XmlElement element = xmlDoc.CreateElement("calreToManifest");
                xmlDoc.AppendChild(element);

                //
                // Add all the files to the manifest
                //
                ProcessDirectoryForManifest(xmlDoc, element, this._workingFolder);

                //
                // Save the app info file
                //
                xmlDoc.Save(manifestPath);
            }
            catch (Exception ex)
            {
                throw new AppPackageFileException("Could not generate app manifest file", ex);
            }
        }

        /// <summary>
        /// Creates the CalreTo file.  Serializes all files to the
        /// app pacakge.
        /// </summary>
        /// <param name="fileName">File Name to save.</param>
        /// <param name="buildManifest">If true, the manifest will be built, else only app info will be generated</param>
        public void Save(string fileName, bool buildManifest)
        {
            //
            // Check our parameters
            //
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("Must be specified", "fileName");
            }

            //
            // First generate the app info file
            //
            GenerateAppInfoFile();

            //
            // Generate the manifest file last
            //
            if (buildManifest)
            {
                GenerateManifest();
            }
            else
            {
                string manifestPath = Path.Combine(this._workingFolder, MANIFEST_PATH.Replace("/", "\\"));
                manifestPath = Path.Combine(manifestPath, MANIFEST_FILENAME);
                if (File.Exists(manifestPath))
                {
                    File.Delete(manifestPath);
                }
            }

            //
            // Create the directory if needs be
            //
            string outputDirectory = Path.GetDirectoryName(fileName);
            if (String.IsNullOrEmpty(outputDirectory) == false)
            {
                Directory.CreateDirectory(outputDirectory);
            }

            //
            // Delete the file if it exists
            //
            if (File.Exists(fileName) == true)
            {
                File.Delete(fileName);
            }

            //
            // Save the created directory and it's sub directories in a zip file.
            // The output file must not exist.
            //
            ZipFile.CreateFromDirectory(this._workingFolder, fileName);
        }

        /// <summary>
        /// Loads the app info file from the package file
        /// </summary>
        private void LoadAppInfoFile()
        {
            try
            {
                //
                // Get our file path
                //
                string appInfo = Path.Combine(this._workingFolder, PackageFile.APPINFO_PATH.Replace("/", "\\"));
                appInfo = Path.Combine(appInfo, PackageFile.APPINFO_FILENAME);

                //
                // Check to see if the file exists
                //
                if (!File.Exists(appInfo))
                {
                    throw new FileNotFoundException("App info file not found");
                }

                //
                // Retrieve the executing assembly so we can grab resources embedded into the assembly
                //
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

                //
                // Retrieve the XSD schema file
                //
                string ResFileName = "TalroVel.CalreTo.Package.XMLSchema.AppInfo.xsd";

                //
                // Load the xml file we're checking
                //
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(appInfo);

                //
                // Attempt to load the schema document
                //
                XmlSchema xsd = null;
                using (System.IO.Stream stream = assembly.GetManifestResourceStream(ResFileName))
                {
                    xsd = XmlSchema.Read(stream, null);
                    xmlDoc.Schemas.Add(xsd);

                    //
                    // Valide the xml file against the schema
                    //
                    try 
                    {
                        xmlDoc.Validate(null);
                    }
                    catch (XmlSchemaValidationException svEx)
                    {
                        throw new AppPackageFileException("App info file schema validation error", svEx);
                    }
                }

                //
                // Get our root node for the app info file
                //
                XmlNode rootNode = xmlDoc.FirstChild;

                //
                // Load the meta data from the file
                //
                this.PackageFormat = new PackageFileFormat(rootNode.SelectSingleNode("packageFormat").InnerText);
                this.AppID = rootNode.SelectSingleNode("appId").InnerText;
                this.AppName = rootNode.SelectSingleNode("appName").InnerText;
                this.AppPublisher = rootNode.SelectSingleNode("appPublisher").InnerText;
                this.AppVersion = new AppVersion(rootNode.SelectSingleNode("appVersion").InnerText);
                this.NetServerClass = rootNode.SelectSingleNode("netServerClass").InnerText;

                //
                // Load the supported icons
                //
                foreach(XmlElement iconNode in rootNode.SelectNodes("icons/icon"))
                {
                    AppIcon icon = new AppIcon();
                    icon.Width = Convert.ToInt32(iconNode.GetAttribute("width"));
                    icon.Height = Convert.ToInt32(iconNode.GetAttribute("height"));
                    icon.IconFile = iconNode.SelectSingleNode("file").InnerText;
                    this._icons.Add(icon);
                }

                //
                // Load the supported splash screens
                //
                foreach(XmlElement splashNode in rootNode.SelectNodes("splashScreens/splash"))
                {
                    AppSplashScreen splash = new AppSplashScreen();
                    splash.Width = Convert.ToInt32(splashNode.GetAttribute("width"));
                    splash.Height = Convert.ToInt32(splashNode.GetAttribute("height"));
                    splash.SplashFile = splashNode.SelectSingleNode("file").InnerText;
                    this._splashScreens.Add(splash);
                }

                //
                // Load up any reference files
                //
                foreach(XmlElement refFileNode in rootNode.SelectNodes("referencedFiles/referencedFile"))
                {
                    AppReferenceFile refFile = new AppReferenceFile();
                    refFile.SourceFile = refFileNode.SelectSingleNode("source").InnerText;
                    refFile.TargetFile = refFileNode.SelectSingleNode("target").InnerText;
                    this._referenceFiles.Add(refFile);
                }
            }
            catch (Exception ex)
            {
                throw new AppPackageFileException("Could not load app info file", ex);
            }
        }

        /// <summary>
        /// Verifies that the specified file matches the manifest signature created from the app package
        /// </summary>
        /// <param name="file">The file to verify</param>
        /// <param name="signature">The signature from the manifest of the package</param>
        /// <returns></returns>
        private bool VerifyFileSignature(string file, string signature)
        {
            using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider())
            {
                rsaProvider.FromXmlString(PUBLICKEY_XML);

                return rsaProvider.VerifyHash(GetFileSha1Hash(file), CryptoConfig.MapNameToOID("SHA1"), Convert.FromBase64String(signature));
            }
        }

        /// <summary>
        /// Loads the app manifest file from the package file
        /// </summary>
        /// <returns>The validation result of the manifest file within the package</returns>
        private PackageFileValidationState ValidateFile()
        {
            try
            {
                //
                // Get our file path
                //
                string manifest = Path.Combine(this._workingFolder, PackageFile.MANIFEST_PATH.Replace("/", "\\"));
                manifest = Path.Combine(manifest, PackageFile.MANIFEST_FILENAME);

                //
                // Check to see if the file exists
                //
                if (!File.Exists(manifest))
                {
                    return PackageFileValidationState.NoManifest;
                }

                //
                // Retrieve the executing assembly so we can grab resources embedded into the assembly
                //
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

                //
                // Retrieve the XSD schema file
                //
                string ResFileName = "TalroVel.CalreTo.Package.XMLSchema.Manifest.xsd";

                //
                // Load the xml file we're checking
                //
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(manifest);

                //
                // Attempt to load the schema document
                //
                XmlSchema xsd = null;
                System.IO.Stream stream = assembly.GetManifestResourceStream(ResFileName);
                try
                {
                    xsd = XmlSchema.Read(stream, null);
                    xmlDoc.Schemas.Add(xsd);

                    //
                    // Valide the xml file against the schema
                    //
                    try 
                    {
                        xmlDoc.Validate(null);
                    }
                    catch (XmlSchemaValidationException)
                    {
                        return PackageFileValidationState.InvalidManifest;
                    }
                }
                finally
                {
                    //
                    // Close the stream
                    //
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }

                //
                // Get our root node for the app info file
                //
                XmlNode rootNode = xmlDoc.FirstChild;

                //
                // Loop through all the files in the app package file
                //
                string fileName;
                string signature;
                string file;
                HashSet<string> listedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach(XmlElement fileNode in rootNode.SelectNodes("file"))
                {
                    //
                    // Get our required file attributes
                    //
                    fileName = fileNode.SelectSingleNode("name").InnerText;
                    signature = fileNode.SelectSingleNode("sha1Signature").InnerText;
                    listedFiles.Add(fileName.Replace("\\", "/"));

                    //
                    // Make sure we have a file that exists.  The manifest enumerates ALL
                    // the files in the application, so if we are missing any, we can't
                    // validate that all the files came from the app developer.
                    //
                    file = this.GetFile(fileName);
                    if (!File.Exists(file))
                    {
                        return PackageFileValidationState.InvalidManifest;
                    }

                    //
                    // Verify the file with our public key
                    //
                    if (!this.VerifyFileSignature(file, signature))
                    {
                        return PackageFileValidationState.InvalidManifest;
                    }
                }

                //
                // Every file in the package, apart from the manifest itself, must be
                // listed in the manifest, otherwise it did not come from the app developer.
                //
                string manifestName = PackageFile.MANIFEST_PATH + "/" + PackageFile.MANIFEST_FILENAME;
                foreach (string packagedFile in this.GetFiles())
                {
                    if (String.Equals(packagedFile, manifestName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (!listedFiles.Contains(packagedFile))
                    {
                        return PackageFileValidationState.InvalidManifest;
                    }
                }

                //
                // Done validating the manifest
                //
                return PackageFileValidationState.ValidManifest;
            }
            catch (Exception ex)
            {
                throw new AppPackageFileException("Could not validate app mainfest file", ex);
            }
        }

        /// <summary>
        /// Attempts to load an app package file from the file system
        /// </summary>
        /// <param name="fileName">File to open</param>
        /// <param name="skipValidation"></param>
        /// <returns>The state of the package file</returns>
        public PackageFileValidationState Load(string fileName, bool skipValidation)
        {
            //
            // Make sure a file is passed in
            //
            if (String.IsNullOrEmpty(fileName) == true)
            {
                throw new ArgumentException("Filename must be specified", "fileName");
            }

            //
            // Make sure the file exists
            //
            if (File.Exists(fileName) == false)
            {
                throw new AppPackageFileException("App package file not found", new FileNotFoundException());
            }

            //
            // Create our package file state
            //
            PackageFileValidationState fileState = PackageFileValidationState.Indeterminate;
            
            //
            // Extract the pacakge to our working directory
            //
            ZipFile.ExtractToDirectory(fileName, this._workingFolder);

            //
            // Load the app info file
            //
            this.LoadAppInfoFile();

            //
            // Attempt to validate the file.  If the manifest file does not exist we cannot validate a file.
            //
            if (!skipValidation)
            {
                fileState = this.ValidateFile();
            }
            else
            {
                fileState = PackageFileValidationState.ManifestUnvalidated;
            }

            //
            // Return whether we validated the file or not
            //
            return fileState;
        }

        /// <summary>
        /// Updates the package file with any changes made to any referenced files
        /// </summary>
        public void UpdateReferenceFiles()
        {
            //
            // Try copying all the reference files over
            //
            foreach(AppReferenceFile refFile in this.ReferenceFiles)
            {
                if (!File.Exists(refFile.SourceFile))
                {
                    throw new AppReferenceException("Source reference file does not exist: " + refFile.SourceFile);
                }

                try
                {
                    //
                    // Get the target path within the package file
                    //
                    string file = this.GetFile(refFile.TargetFile);
                    string packageRoot = Path.GetFullPath(this._workingFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if (!Path.GetFullPath(file).StartsWith(packageRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new AppReferenceException("Target reference file must be within the app package: " + refFile.TargetFile);
                    }

                    //
                    // Copy the file
                    //
                    File.Copy(refFile.SourceFile, file, true);
                }
                catch (Exception ex)
                {
                    throw new AppReferenceException("Error updating reference file: " + refFile.SourceFile, ex);
                }
            }
        }
    }
}
