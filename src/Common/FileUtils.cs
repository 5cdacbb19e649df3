namespace GALREVAN.FileManagementService.Common
{
    public static class FileUtils
    {
        /// <summary>
        /// Extension of the path without its dot and with its case kept, e.g. "a.PDF" gives "PDF".
        /// </summary>
        public static string GetFileExtension(string path)
        {
            return Path.GetExtension(path).TrimStart('.');
        }
    }
}
