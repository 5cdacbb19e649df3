// Stand-in for GALREVAN.Framework, which no registry serves: reads one key of a configuration
// section, such as an application's own settings.
using Microsoft.Extensions.Configuration;

namespace GALREVAN.Framework.Configuration
{
    public static class ConfigurationSettingExtensions
    {
        /// <summary>
        /// The value at "section:key" bound to T, or default(T) when it is missing.
        /// </summary>
        public static T GetSetting<T>(this IConfiguration configuration, string section, string key)
        {
            return configuration.GetSection(section).GetSection(key).Get<T>();
        }
    }
}
