/*
 * Writes, appends, reads and checks export files, either on disk or in Azure blob storage. Each
 * operation goes to Azure only when DataPathExportModule.AzureAccount is set and the target is not
 * a drive or UNC path; otherwise it uses the local file system. For an empty export path, SaveFile
 * builds a default location under user, form, year and month folders and adds a " (n)" counter
 * until the name is free. Each Azure operation fetches the customer's container anew through
 * GetAzureContainer. Azure results are returned as AZURE_EXPORT_PREFIX plus the container name and
 * blob path instead of a file path.
 */
using System;
using System.IO;
using TalroVel.MiForms;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using log4net;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Linq;

namespace TalroVel.MiForms.DataPaths
{
    public class FileExporter : Exporter
    {
        public FileExporter()
            : base()
        {
        }

        /// <summary>
        /// Creates the container if it is absent. Its name is the customer ID lower-cased, with
        /// underscores turned into dashes, plus "-dc"; e.g. "Cust_A" becomes "cust-a-dc".
        /// </summary>
        private CloudBlobContainer GetAzureContainer(string customerName)
        {
            string connectionString = Azure.GetConnectionString(DataPathExportModule.AzureAccount, DataPathExportModule.AzureKey, DataPathExportModule.AzureEndpoint);
            CloudStorageAccount storageAccount = CloudStorageAccount.Parse(connectionString);

            // Create the blob client.
            CloudBlobClient blobClient = storageAccount.CreateCloudBlobClient();

            // Create the customer's container
            CloudBlobContainer blobContainer = blobClient.GetContainerReference(customerName.ToLower().Replace("_", "-") + "-dc");
            blobContainer.CreateIfNotExists();

            return blobContainer;
        }

        /// <summary>
        /// A path counts as local when its second character is ':' (as in "C:\...") or when it
        /// starts with two backslashes (UNC). It needs at least two characters, or the indexing
        /// throws.
        /// </summary>
        private bool IsLocalPath(string pathName)
        {
            if (pathName[1] == ':' || pathName.StartsWith("\\\\")) return true;
            else return false;
        }

        /// <summary>
        /// Stores data and returns where it went. An empty exportPath means a generated default
        /// location. Otherwise exportPath is used as given, as a blob name or a file path, and an
        /// existing target is overwritten.
        /// </summary>
        protected string SaveFile(string exportPath, Form miForm, string fileExtension, string fileSuffix, byte[] data, string filePrefix = "")
        {
            // if the exportPath is empty, we are writing to the default location
            if (string.IsNullOrEmpty(exportPath))
            {
                // if we are using azure as the main data store but not specifying azure directly, then write to azure
                if (!string.IsNullOrEmpty(DataPathExportModule.AzureAccount))
                {
                    CloudBlobContainer container = GetAzureContainer(miForm.CurrentCredentials.CustomerID);
                    string path = "";
                    bool bAvailableName = false;
                    int iNameIter = 0;
                    // Finds a free blob name. The first try is
                    // "User/Form/Year/Mon/prefix+descriptor+suffix.ext"; after that " (1)", " (2)"
                    // and so on go before the extension, e.g. "Visit-1 (1).pdf". The date is read
                    // again on each pass, and the upload happens in the pass that finds the name
                    // free.
                    while (!bAvailableName)
                    {
                        path = miForm.CurrentCredentials.Username;
                        path += "/" + miForm.Name;
                        DateTime dt = DateTime.Now;
                        path += "/" + dt.Year.ToString();
                        path += "/" + dt.ToString("MMM");
                        if (iNameIter > 0) path += "/" + filePrefix + RemoveInvalidChars(miForm.GetSessionDescriptor(), "-") + fileSuffix + " (" + iNameIter.ToString() + ")." + fileExtension;
                        else path += "/" + filePrefix + RemoveInvalidChars(miForm.GetSessionDescriptor(), "-") + fileSuffix + "." + fileExtension;

                        // see if the file exists
                        CloudBlockBlob blob = container.GetBlockBlobReference(path);
                        if (blob.Exists())
                        {
                            iNameIter++;
                        }
                        else
                        {
                            bAvailableName = true;
                            blob.UploadFromByteArray(data, 0, data.Length);
                        }
                    }

                    return Azure.AZURE_EXPORT_PREFIX + container.Name + "/" + path;
                }
                else
                {
                    // File Drive
                    bool bAvailableName = false;
                    int iNameIter = 0;
                    string filePath = "";
                    // Same naming scheme on disk under DefaultPath\Customer\User\Form\Year\Mon.
                    // Customer, user and form segments and the descriptor pass through
                    // RemoveInvalidChars with "_", and the folder is created before each existence
                    // check.
                    while (!bAvailableName)
                    {
                        filePath = System.IO.Path.Combine(DataPathExportModule.DefaultPath, RemoveInvalidChars(miForm.CurrentCredentials.CustomerID, "_"));
                        filePath = System.IO.Path.Combine(filePath, RemoveInvalidChars(miForm.CurrentCredentials.Username, "_"));
                        filePath = System.IO.Path.Combine(filePath, RemoveInvalidChars(miForm.Name, "_"));
                        DateTime dt = DateTime.Now;
                        filePath = System.IO.Path.Combine(filePath, dt.Year.ToString());
                        filePath = System.IO.Path.Combine(filePath, dt.ToString("MMM"));
                        System.IO.Directory.CreateDirectory(filePath);
                        if (iNameIter >0) filePath = System.IO.Path.Combine(filePath, filePrefix + RemoveInvalidChars(miForm.GetSessionDescriptor(), "_") + fileSuffix + " (" + iNameIter.ToString() + ")." + fileExtension);
                        else filePath = System.IO.Path.Combine(filePath, filePrefix + RemoveInvalidChars(miForm.GetSessionDescriptor(), "_") + fileSuffix + "." + fileExtension);

                        // see if the file exists
                        if (System.IO.File.Exists(filePath))
                        {
                            iNameIter++;
                        }
                        else
                        {
                            bAvailableName = true;
                        }
                    }

                    SaveDiskFile(filePath, data);

                    return (filePath);
                }
            }
            else
            {
                // If we are using azure and the file we are trying to write to is not a drive local file, then we use azure
                if (!string.IsNullOrEmpty(DataPathExportModule.AzureAccount) && !IsLocalPath(exportPath))
                {
                    CloudBlobContainer container = GetAzureContainer(miForm.CurrentCredentials.CustomerID);
                    CloudBlockBlob blob = container.GetBlockBlobReference(exportPath);
                    blob.UploadFromByteArray(data, 0, data.Length);

                    return Azure.AZURE_EXPORT_PREFIX + container.Name + "/" + exportPath;
                }
                else
                {
                    SaveDiskFile(exportPath, data);

                    return (exportPath);
                }
            }
        }

        protected string AppendFile(string exportPath, Form miForm, byte[] data)
        {
            // There is no in-place append for Azure here. The whole blob is downloaded, the new
            // bytes are added to the end, and the result is uploaded again; a missing blob reads
            // as null and counts as empty.
            if (!string.IsNullOrEmpty(DataPathExportModule.AzureAccount) && !IsLocalPath(exportPath))
            {
                byte[] curFileData = ReadFile(miForm.CurrentCredentials.CustomerID, exportPath);
                byte[] newFileData = (curFileData ?? new byte[0]).Concat(data).ToArray();
                CloudBlobContainer container = GetAzureContainer(miForm.CurrentCredentials.CustomerID);
                CloudBlockBlob blob = container.GetBlockBlobReference(exportPath);
                blob.UploadFromByteArray(newFileData, 0, newFileData.Length);

                return Azure.AZURE_EXPORT_PREFIX + container.Name + "/" + exportPath;
            }
            else
            {
                AppendDiskFile(exportPath, data);

                return (exportPath);
            }
        }

        protected bool FileExists(string customerName, string filePath)
        {
            if (!string.IsNullOrEmpty(DataPathExportModule.AzureAccount) && !IsLocalPath(filePath))
            {
                CloudBlobContainer container = GetAzureContainer(customerName);
                CloudBlockBlob blob = container.GetBlockBlobReference(filePath);
                return blob.Exists();
            }
            else
            {
                if (System.IO.File.Exists(filePath)) return true;
                else return false;
            }
        }

        /// <summary>
        /// A missing Azure blob gives null. On disk, File.ReadAllBytes throws for a missing file
        /// instead.
        /// </summary>
        protected byte[] ReadFile(string customerName, string filePath)
        {
            if (!string.IsNullOrEmpty(DataPathExportModule.AzureAccount) && !IsLocalPath(filePath))
            {
                CloudBlobContainer container = GetAzureContainer(customerName);
                CloudBlockBlob blob = container.GetBlockBlobReference(filePath);
                if (blob.Exists())
                {
                    byte[] data = new byte[blob.Properties.Length];
                    blob.DownloadToByteArray(data, 0);
                    return data;
                }
            }
            else
            {
                return ReadDiskFile(filePath);
            }

            return null;
        }

        /// <summary>
        /// Creates the parent folder, then writes data, replacing any existing file.
        /// </summary>
        private void SaveDiskFile(string filePath, byte[] data)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
            System.IO.File.WriteAllBytes(filePath, data);
        }

        /// <summary>
        /// Appends by reading the whole existing file (or nothing when it is absent) and rewriting
        /// it with data added at the end.
        /// </summary>
        private void AppendDiskFile(string filePath, byte[] data)
        {
            byte[] currentData = System.IO.File.Exists(filePath) ? System.IO.File.ReadAllBytes(filePath) : new byte[0];
            System.IO.File.WriteAllBytes(filePath, currentData.Concat(data).ToArray());
        }

        private byte[] ReadDiskFile(string filePath)
        {
            return (System.IO.File.ReadAllBytes(filePath));
        }
    }
}
