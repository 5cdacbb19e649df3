namespace GALREVAN.FileManagementService.Entities
{
    /// <summary>
    /// An uploaded file of an application, as the storage providers read and fill it.
    /// </summary>
    public class FileEntity
    {
        public string Name { get; set; }

        /// <summary>
        /// Where the file is stored; when empty, FileMetadataObject.FilePath is read instead.
        /// </summary>
        public string FileUrl { get; set; }

        public string ApplicationId { get; set; }

        public FileMetadata FileMetadataObject { get; set; }
    }
}
