/*
 * Gives storage backends shared helpers for naming uploaded files, building dated folders and
 * finding a stored file's path, and leaves storing, reading and preview writing abstract.
 * Subclasses override the virtual helpers; FileStorageProvider replaces folder creation and
 * stored-path lookup with versions rooted at its configured storage path.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using GALREVAN.FileManagementService.Common;
using GALREVAN.FileManagementService.Entities;
using GALREVAN.FileManagementService.StorageProviders.Business;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.Common;

using SkiaSharp;

namespace GALREVAN.FileManagementService.Business
{
    public abstract class BaseStorageProvider : IStorageProvider
    {
        public abstract Task<string> StoreContentAsync(FileEntity fileEntity, Stream stream, RequestUser actor);

        public abstract Task<IActionResult> GetFileContentAsync(FileEntity fileEntity);
        public abstract Task<Stream> GetFileContentStreamAsync(FileEntity fileEntity);

        public abstract Task<string> StorePreviewImageAsync(SKBitmap bmp, FileEntity fileEntity, RequestUser actor);

        /// <summary>
        /// Appends an HHmmss stamp, a two-digit random number (10 to 98) and a yy-MM-dd date to the
        /// base name, so "a&amp;b.pdf" becomes "aandb_HHmmssNN_yy-MM-dd.pdf"; a null name becomes
        /// "NoName".
        /// </summary>
        protected virtual string GenerateFileName(IFormFile file)
        {
            var originalFileName = file.FileName ?? "NoName";
            originalFileName = originalFileName.Trim('"').Replace("&", "and");

            string time = DateTime.Now.ToString("HH") + DateTime.Now.ToString("mm") + DateTime.Now.ToString("ss") + new Random(DateTime.Now.Millisecond).Next(10, 99);
            string date = DateTime.Now.ToString("yy-MM-dd");
            string fileName = Path.GetFileNameWithoutExtension(originalFileName) + "_" + time + "_" + date + Path.GetExtension(originalFileName);
            // Names over 255 characters keep the stamps and extension and cut only the base name:
            // with a four-character extension, 255 − 8 − 8 − 4 − 2 leaves 233 characters, so the
            // result is exactly 255 long.
            if (fileName.Length > 255)
            {
                var originalNameWithOutExtension = Path.GetFileNameWithoutExtension(originalFileName);
                var exten = Path.GetExtension(originalFileName);
                var exceptLength = 255 - time.Length - date.Length - exten.Length - 2;

                var resizeName = originalNameWithOutExtension.Substring(0, Math.Max(0, exceptLength));

                fileName = resizeName + "_" + time + "_" + date + Path.GetExtension(originalFileName);
            }

            return fileName;
        }

        /// <summary>
        /// Builds applicationId/yyyy/MM/dd from the current local date and creates the folder if it
        /// is missing; a relative id resolves against the process working directory.
        /// </summary>
        protected virtual string GenerateFolderName(string applicationId)
        {
            string folder = Path.Combine(
                applicationId,
                DateTime.Now.ToString("yyyy"),
                DateTime.Now.ToString("MM"),
                DateTime.Now.ToString("dd"));

            CreateDirectoryIfNeeded(folder);
            return folder;
        }


        private void CreateDirectoryIfNeeded(string sourcefolder)
        {
            if (!Directory.Exists(sourcefolder))
            {
                Directory.CreateDirectory(sourcefolder);
            }
        }

        /// <summary>
        /// Uses FileUrl unless it is blank and only then falls back to the metadata path, so
        /// FileMetadataObject must be set in that case.
        /// </summary>
        protected virtual string GetStoredFilePath(FileEntity fileEntity)
        {
            if (string.IsNullOrWhiteSpace(fileEntity.FileUrl))
            {
                return fileEntity.FileMetadataObject.FilePath;
            }

            return fileEntity.FileUrl;
        }
    }
}
