/*
 * Finds the IStorageProvider for an application id or a provider name.
 */
namespace GALREVAN.FileManagementService.StorageProviders.Business
{
    public interface IStorageProviderResolver
    {
        Task<IStorageProvider> GetStorageProvider(string applicationId);

        IStorageProvider GetStorageProviderByName(string providerName);
    }
}
