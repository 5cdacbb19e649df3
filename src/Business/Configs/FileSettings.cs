/*
 * Holds configuration values for file handling: database connection settings, a string-to-string
 * map of storage providers, storage location strings, allowed types and a maximum file size.
 */
using GALREVAN.Framework.Common.Configs;
using System.Collections.Generic;

namespace GALREVAN.FileManagementService.Business.Configs;

public class FileSettings
{
    public DBSettings DefaultDBSetting { get; set; }
    public DefaultConnectionSetting[] DBSettings { get; set; }
    public Dictionary<string, string> StorageProviders { get; set; }
    public string StorageUrl { get; set; }
    public string StoragePath { get; set; }
    public string[] SupportTypes { get; set; }
    /// <summary>
    /// Defaults to 31457280 when configuration supplies no value.
    /// </summary>
    public long MaxFileSize { get; set; } = 31457280;
    public string DownloadSecretKey { get; set; }
}
