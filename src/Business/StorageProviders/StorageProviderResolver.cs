/*
 * Picks the storage backend for an application. It asks the configuration resolver for a provider
 * name and matches that name against the injected IStorageProvider instances. A blank name falls
 * back to FileStorageProvider.
 */
using GALREVAN.FileManagementService.Entities;
using GALREVAN.FileManagementService.StorageProviders.Business;

namespace GALREVAN.FileManagementService.Business.StorageProviders
{
    public class StorageProviderResolver : IStorageProviderResolver
    {
        private readonly IEnumerable<IStorageProvider> _storageServices;

        private readonly IConfigurationResolver _configurationResolver;

        public StorageProviderResolver(IEnumerable<IStorageProvider> storageServices, IConfigurationResolver configurationResolver)
        {
            this._storageServices = storageServices;
            this._configurationResolver = configurationResolver;
        }

        public virtual async Task<IStorageProvider> GetStorageProvider(string applicationId)
        {
            var providerName = await this._configurationResolver.GetStorageProvider(applicationId);

            if (string.IsNullOrWhiteSpace(providerName))
            {
                return this.GetStorageProviderByName(nameof(FileStorageProvider));
            }

            return this.GetStorageProviderByName(providerName);
        }

        public virtual IStorageProvider GetStorageProviderByName(string providerName)
        {
            // A provider matches when its runtime type name appears anywhere in providerName, so
            // "My.FileStorageProvider" matches FileStorageProvider; with several matches,
            // registration order decides, and no match throws.
            var provider = this._storageServices.FirstOrDefault(x => providerName.Contains(x.GetType().Name));
            if (provider != null) return provider;
            throw new Exception($"Cannot find storage service {providerName}.");
        }
    }
}
