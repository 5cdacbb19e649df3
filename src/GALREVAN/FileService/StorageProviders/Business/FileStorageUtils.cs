/*
 * Builds a public URL from a stored path: a value that already contains an http or https scheme is
 * returned unchanged, and any other value loses the StoragePath prefix, gets forward slashes and
 * is joined to StorageUrl.
 */
using Flurl;

using GALREVAN.FileManagementService.Business;

namespace GALREVAN.FileService.StorageProviders.Business
{
    public class FileStorageUtils
    {
        public static string GetAbsoluteFileUrl(FileSettings fileSettings, string filePath)
        {
            if (filePath.Contains("http://") || filePath.Contains("https://"))
            {
                return filePath;
            }

            return Url.Combine(fileSettings.StorageUrl, filePath.Replace(fileSettings.StoragePath, "").Replace("\\", "/"));
        }

    }
}
