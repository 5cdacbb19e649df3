/*
 * Declares two ways to obtain an IStorageProvider: asynchronously from an application id, or
 * directly from a provider name.
 */
using GALREVAN.FileManagementService.StorageProviders.Business;

namespace GALREVAN.FileManagementService.Business.StorageProviders;

public interface IStorageProviderResolver
{
    System.Threading.Tasks.Task<IStorageProvider> GetStorageProvider(string applicationId);

    IStorageProvider GetStorageProviderByName(string providerName);
}
