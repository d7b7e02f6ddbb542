using System.Collections.Specialized;
using System.Configuration;

namespace SELMELIO.Configuration
{
    public static class ConfigExtension
    {
        /// <summary>Value of key in the app.config section (a NameValueSectionHandler section); null when absent.</summary>
        public static object GetSection(string section, string key)
        {
            return (ConfigurationManager.GetSection(section) as NameValueCollection)?[key];
        }
    }
}
