namespace GALREVAN.FileManagementService.Entities
{
    public class FileMetadata
    {
        public string FileName { get; set; }

        /// <summary>
        /// Path on disk that the file was written to.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Public address of the stored file.
        /// </summary>
        public string AbsoluteUri { get; set; }
    }
}
