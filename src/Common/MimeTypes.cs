using Microsoft.AspNetCore.StaticFiles;

namespace GALREVAN.FileManagementService.Common
{
    public static class MimeTypes
    {
        private const string DefaultContentType = "application/octet-stream";

        private static readonly FileExtensionContentTypeProvider ContentTypeProvider = new FileExtensionContentTypeProvider();

        /// <summary>
        /// Content type of the path's extension; plain binary when the extension is unknown or the
        /// path is null.
        /// </summary>
        public static string GetContentType(string path)
        {
            if (path != null && ContentTypeProvider.TryGetContentType(path, out var contentType))
            {
                return contentType;
            }

            return DefaultContentType;
        }
    }
}
