/*
 * Stores uploads and preview images on local disk under StoragePath and reads them back. An upload
 * goes to StoragePath/applicationId/yyyy/MM/dd/name; the full path and a public URL are saved in
 * the entity's metadata, and the caller gets the path relative to StoragePath. Reads rebuild the
 * physical path from FileUrl or that metadata path, in the Linux or Windows form that UseLinuxPath
 * selects.
 */
using Microsoft.AspNetCore.Mvc;

using GALREVAN.FileManagementService.Common;
using GALREVAN.FileManagementService.Entities;
using GALREVAN.FileManagementService.StorageProviders.Business;
using GALREVAN.FileService.StorageProviders.Business;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.Common;

using SkiaSharp;

namespace GALREVAN.FileManagementService.Business
{
    public class FileStorageProvider : BaseStorageProvider, IStorageProvider
    {
        private readonly FileSettings _fileSettings;

        public FileStorageProvider(FileSettings fileSettings)
        {
            this._fileSettings = fileSettings;
        }

        public override async Task<string> StoreContentAsync(FileEntity fileEntity, Stream stream, RequestUser actor)
        {

            // Only a MemoryStream is checked for being empty; other stream types are not checked.
            if (stream is MemoryStream m && m.Length <= 0)
            {
                throw new ArgumentException("UploadedFileEmpty");
            }

            // Metadata is created here so that FilePath and AbsoluteUri can be set once the file
            // is written.
            if (fileEntity.FileMetadataObject == null)
            {
                fileEntity.FileMetadataObject = new FileMetadata();
                fileEntity.FileMetadataObject.FileName = fileEntity.Name;
            }

            // GetFolderName gives the dated relative folder, and the GenerateFolderName override
            // prefixes StoragePath and creates the directory.
            var folderName = this.GetFolderName(fileEntity.ApplicationId.ToString());

            var uploadFolder = GenerateFolderName(folderName);

            // Path.GetFileName drops any directory part of the supplied name, so the file lands
            // directly in the dated folder.
            var fileName = Path.GetFileName(!string.IsNullOrWhiteSpace(fileEntity.FileMetadataObject?.FileName)
                ? fileEntity.FileMetadataObject.FileName.RemoveVietnameseSign()
                : fileEntity.Name);

            var filePath = Path.Combine(uploadFolder, fileName);

            // FileMode.Create overwrites an existing file with the same name in that day's folder.
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                // Rewinding lets an already-read stream be copied in full; Seek throws if the
                // stream is not seekable.
                stream.Seek(0, SeekOrigin.Begin);
                await stream.CopyToAsync(fileStream);
            }

            fileEntity.FileMetadataObject.FilePath = filePath;

            fileEntity.FileMetadataObject.AbsoluteUri = this.GetAbsoluteFileUrl(filePath);

            // E.g. StoragePath "/data" and file path "/data/app1/yyyy/MM/dd/a.pdf" return
            // "/app1/yyyy/MM/dd/a.pdf".
            return this.GetAbsoluteFilePath(filePath);
        }

        // Save original file
        private async Task SaveStreamToFile(string fileFullPath, Stream stream)
        {
            if (stream.Length == 0)
            {
                return;
            }

            using (var fileStream = File.Create(fileFullPath, (int)stream.Length))
            {
                byte[] bytesInStream = new byte[stream.Length];
                await stream.ReadAsync(bytesInStream, 0, bytesInStream.Length);
                await fileStream.WriteAsync(bytesInStream, 0, bytesInStream.Length);
            }
        }

        private async Task CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[8 * 1024];
            int len;
            while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                await output.WriteAsync(buffer, 0, len);
            }
        }

        /// <summary>
        /// Loads the whole file into memory and returns it as a MemoryStream positioned at the
        /// start.
        /// </summary>
        public override async Task<Stream> GetFileContentStreamAsync(FileEntity fileEntity)
        {
            MimeTypes.GetContentType(fileEntity.FileUrl);

            return new MemoryStream(await System.IO.File.ReadAllBytesAsync(this.GetStoredFilePath(fileEntity)));
        }

        public override async Task<string> StorePreviewImageAsync(SKBitmap bmp, FileEntity fileEntity, RequestUser actor)
        {
            await Task.Delay(0);
            var originFilePath = this.GetStoredFilePath(fileEntity);
            var fileExtension = FileUtils.GetFileExtension(originFilePath);
            // Preview name is built from the original file name in its folder, e.g. "a/b c.pdf"
            // becomes "a/b_c_pdf_preview.jpg".
            var filePreviewName = Path.Combine(Path.GetDirectoryName(originFilePath), Path.GetFileName(originFilePath).RemoveVietnameseSign().Replace("." + fileExtension, "_" + fileExtension + "_preview.jpg").Replace(" ", "_"));

            // Writes the encoded image next to the original file and returns its public URL, not a
            // relative path.
            using (var data = bmp.Encode(SKEncodedImageFormat.Png, 90))
            using (var stream = System.IO.File.Create(filePreviewName))
            {
                data.SaveTo(stream);
                return this.GetAbsoluteFileUrl(filePreviewName);
            }
        }

        /// <summary>
        /// Reads the whole file into memory; the content type comes from FileUrl and the download
        /// name from the entity's Name.
        /// </summary>
        public override async Task<IActionResult> GetFileContentAsync(FileEntity fileEntity)
        {
            var contentType = MimeTypes.GetContentType(fileEntity.FileUrl);
            var content = System.IO.File.ReadAllBytes(this.GetStoredFilePath(fileEntity));
            var result = new FileContentResult(content, contentType);
            result.FileDownloadName = fileEntity.Name;

            return await Task.Run(() => result);
        }

        protected override string GenerateFolderName(string folderName)
        {
            string uploadfolder = Path.Combine(_fileSettings.StoragePath, folderName);
            CreateDirectoryIfNeeded(uploadfolder);
            return uploadfolder;
        }

        protected override string GetStoredFilePath(FileEntity fileEntity)
        {
            var fileUrl = base.GetStoredFilePath(fileEntity);

            // Both branches strip StoragePath from the stored value before adding it again, so
            // absolute and relative stored paths resolve to the same file.
            if (_fileSettings.UseLinuxPath)
            {
                // E.g. StoragePath "/data" with "/app1/x/a.pdf" or with "/data/app1/x/a.pdf" gives
                // "/data/app1/x/a.pdf"; doubled slashes are collapsed.
                return (this._fileSettings.StoragePath + fileUrl.Replace(this._fileSettings.StoragePath, "").Replace("\\", "/")).Replace("//", "/");
            }
            else
            {
                // The leading backslash is trimmed because Path.Combine would treat the rest as
                // rooted and drop StoragePath; "D:\files" with "/app1/a.pdf" gives
                // "D:\files\app1\a.pdf".
                return Path.Combine(this._fileSettings.StoragePath, fileUrl.Replace(this._fileSettings.StoragePath, "").Replace("/", "\\").TrimStart('\\'));
            }
        }

        /// <summary>
        /// Returns the path relative to StoragePath with forward slashes; StoreContentAsync hands
        /// this value back to its caller.
        /// </summary>
        protected virtual string GetAbsoluteFilePath(string filePath)
        {
            return filePath.Replace(this._fileSettings.StoragePath, "").Replace("\\", "/");
        }

        protected virtual string GetAbsoluteFileUrl(string filePath)
        {
            return FileStorageUtils.GetAbsoluteFileUrl(_fileSettings, filePath);
        }

        /// <summary>
        /// Only builds the relative applicationId/yyyy/MM/dd path; the directory is created in
        /// GenerateFolderName.
        /// </summary>
        protected virtual string GetFolderName(string applicationId)
        {
            string folder = Path.Combine(
                            applicationId,
                            DateTime.Now.ToString("yyyy"),
                            DateTime.Now.ToString("MM"),
                            DateTime.Now.ToString("dd"));
            return folder;
        }

        protected virtual string GetFilePath(string physicalFilePath)
        {
            return physicalFilePath.Replace(this._fileSettings.StoragePath, "");
        }

        private void CreateDirectoryIfNeeded(string sourcefolder)
        {
            if (!Directory.Exists(sourcefolder))
            {
                Directory.CreateDirectory(sourcefolder);
            }
        }
    }
}
