/*
 * Keeps the passed FileSettings in a static field, so each construction overwrites the value
 * shared by all instances.
 */
using GALREVAN.FileManagementService.Business.Configs;

namespace GALREVAN.FileManagementService.Business;

public class FtpStorageProvider
{
    private static FileSettings _appSettings;

    public FtpStorageProvider(FileSettings appSettings)
    {
        _appSettings = appSettings;
    }
}
