/*
 * Builds Azure Storage connection strings over HTTPS from an account name and key, adding a
 * BlobEndpoint only when one is given; AZURE_EXPORT_PREFIX marks export locations held in blob
 * storage.
 */
using System;

namespace TalroVel.MiForms.DataPaths
{
    public static class Azure
    {
        public const string AZURE_EXPORT_PREFIX = "azure://";

        public static string GetConnectionString(
            string account,
            string key,
            string endPoint = null)
        {
            string connectionString =
                $"DefaultEndpointsProtocol=https;AccountName={account};AccountKey={key}";
            if (!String.IsNullOrEmpty(endPoint))
            {
                connectionString += $";BlobEndpoint={endPoint}";
            }
            return connectionString;
        }
    }
}
