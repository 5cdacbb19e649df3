/*
 * Holds the service's file settings: storage root and public URL, path style, per-application
 * provider names with a "default" entry, allowed types and a size limit.
 */
using System.Collections.Generic;

using GALREVAN.Framework.Common.Configs;

namespace GALREVAN.FileManagementService.Business
{
    public class FileSettings
    {
        public DBSettings DefaultDBSetting { get; set; }
        public DefaultConnectionSetting[] DBSettings { get; set; }

        public Dictionary<string, string> StorageProviders { get; set; }
        public string StorageUrl { get; set; }
        public string StoragePath { get; set; }
        public bool UseLinuxPath { get; set; }
        public string[] SupportTypes { get; set; }
        public string DownloadSecretKey { get; set; }
        public long MaxFileSize { get; set; } = 31457280;
    }
}
