namespace GALREVAN.FileManagementService.StorageProviders.Business
{
    /// <summary>
    /// Storage configuration getter interface
    /// </summary>
    public interface IConfigurationResolver
    {
        /// <summary>
        /// Per-application settings, each read by application id.
        /// </summary>
        Task<string> GetDownloadUrl(string applicationId);

        Task<string[]> GetSupportTypes(string applicationId);

        /// <summary>
        /// Maximum upload size in bytes for the application.
        /// </summary>
        Task<long> GetMaxFileLength(string applicationId);

        /// <summary>
        /// Get storage provider name
        /// </summary>
        Task<string> GetStorageProvider(string applicationId);

        Task<string> GetPermissionValidator(string applicationId);
    }
}
