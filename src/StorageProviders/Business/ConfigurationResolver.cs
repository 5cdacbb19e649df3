/*
 * Answers per-application storage questions from configuration by reading a value for the
 * application id and a key. Support types, size limit and provider fall back to FileSettings when
 * no value is configured; download URL and permission validator have no fallback. Each method
 * completes synchronously, and the awaited zero delay only gives the async signature something to
 * await.
 */
using Microsoft.Extensions.Configuration;

using GALREVAN.Framework.Configuration;

namespace GALREVAN.FileManagementService.StorageProviders.Business
{
    public class ConfigurationResolver : IConfigurationResolver
    {
        private const string SupportTypeSettingKey = "SupportedTypes";
        private const string MaxUploadFileLengthSettingKey = "MaxUploadFileContentLength";
        private const string StorageProviderSettingKey = "StorageProvider";
        private const string DownloadUrlKey = "DownloadUrl";
        private const string PermissionValidatorKey = "PermissionValidator";

        private readonly IConfiguration _configuration;
        private readonly GALREVAN.FileManagementService.Business.FileSettings _fileSettings;

        public ConfigurationResolver(IConfiguration configuration, GALREVAN.FileManagementService.Business.FileSettings fileSettings)
        {
            this._configuration = configuration;
            this._fileSettings = fileSettings;
        }

        public async Task<string> GetDownloadUrl(string applicationId)
        {
            await Task.Delay(0);
            return this._configuration.GetSetting<string>(applicationId.ToString(), DownloadUrlKey);
        }

        public async Task<string> GetPermissionValidator(string applicationId)
        {
            await Task.Delay(0);
            return this._configuration.GetSetting<string>(applicationId.ToString(), PermissionValidatorKey);
        }

        public async Task<string[]> GetSupportTypes(string applicationId)
        {
            await Task.Delay(0);
            var supportedTypes = this._configuration.GetSetting<string[]>(applicationId.ToString(), SupportTypeSettingKey);
            // A null or empty array counts as unset and returns the global list.
            if (supportedTypes != null && supportedTypes.Any())
            {
                return supportedTypes;
            }

            return _fileSettings.SupportTypes;
        }

        public async Task<long> GetMaxFileLength(string applicationId)
        {
            await Task.Delay(0);
            var maxFileLength = this._configuration.GetSetting<long?>(applicationId.ToString(), MaxUploadFileLengthSettingKey);

            // Any configured value, even zero, takes priority over MaxFileSize.
            if (maxFileLength.HasValue)
            {
                return maxFileLength.Value;
            }

            return this._fileSettings.MaxFileSize;
        }

        /// <summary>
        /// Lookup order is the application's StorageProvider setting, then the StorageProviders
        /// entry for the id, then the "default" entry; if that entry is missing, the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public async Task<string> GetStorageProvider(string applicationId)
        {
            await Task.Delay(0);
            var storageProvider = this._configuration.GetSetting<string>(applicationId, StorageProviderSettingKey);
            if (!string.IsNullOrWhiteSpace(storageProvider))
            {
                return storageProvider;
            }

            var providers = _fileSettings.StorageProviders;

            string providerName = string.Empty;
            if (!providers.TryGetValue(applicationId, out providerName))
            {
                providerName = providers["default"];
            }

            return providerName;
        }
    }
}
