/*
 * Defines the contract that each storage backend implements; StorageProviderResolver picks one
 * backend per application.
 */
using Microsoft.AspNetCore.Mvc;

using GALREVAN.FileManagementService.Entities;
using GALREVAN.Framework.ApiUtils.Authentication;

using SkiaSharp;

namespace GALREVAN.FileManagementService.StorageProviders.Business
{
    public interface IStorageProvider
    {
        /// <summary>
        /// Store original file content
        /// </summary>
        Task<string> StoreContentAsync(FileEntity fileEntity, Stream stream, RequestUser actor);

        /// <summary>
        /// Returns a ready HTTP file result, while GetFileContentStreamAsync returns the raw
        /// content for the caller to process.
        /// </summary>
        Task<IActionResult> GetFileContentAsync(FileEntity fileEntity);

        Task<Stream> GetFileContentStreamAsync(FileEntity fileEntity);

        /// <summary>
        /// Store preview image
        /// </summary>
        Task<string> StorePreviewImageAsync(SKBitmap bmp, FileEntity fileEntity, RequestUser actor);
    }
}
