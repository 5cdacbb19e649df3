/*
 * Storage backend that keeps no content: an upload gets a made-up image URL, and every read or
 * preview call throws NotSupportedException.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using GALREVAN.FileManagementService.Entities;
using GALREVAN.FileManagementService.StorageProviders.Business;
using GALREVAN.Framework.ApiUtils.Authentication;

using SkiaSharp;

namespace GALREVAN.FileManagementService.Business
{
    public class FakeStorageProvider : IStorageProvider
    {
        private readonly FileSettings _fileSettings;

        /// <summary>
        /// Leaves _fileSettings null, so StoreContentAsync needs the settings constructor because
        /// it reads StoragePath.
        /// </summary>
        public FakeStorageProvider()
        {
        }

        public FakeStorageProvider(FileSettings fileSettings)
        {
            this._fileSettings = fileSettings;
        }

        public Task<IActionResult> GetFileContentAsync(FileEntity fileEntity)
        {
            throw new NotSupportedException();
        }

        public Task<Stream> GetFileContentStreamAsync(FileEntity fileEntity)
        {
            throw new NotSupportedException();
        }

        public Task<string> StoreContentAsync(FileEntity fileEntity, Stream stream, RequestUser actor)
        {
            // Ignores the stream and returns a PNG image URL built from StoragePath and a new
            // GUID, so each call gives a different URL.
            return Task.FromResult($"https://api.adorable.io/avatars/120/{this._fileSettings.StoragePath}-{Guid.NewGuid().ToString()}.png");
        }

        public Task<string> StoreImagePreviewAsync(SKBitmap bmp, string imagePath, RequestUser actor)
        {
            throw new NotSupportedException();
        }

        public Task<string> StorePreviewImageAsync(SKBitmap bmp, FileEntity fileEntity, RequestUser actor)
        {
            throw new NotSupportedException();
        }
    }
}
