using System.Collections.Specialized;
using System.Configuration;

namespace SELMELIO.Configuration
{
    public static class ConfigExtension
    {
        /// <summary>app.config中某节（NameValueSectionHandler）里key的值；没有则为null</summary>
        public static object GetSection(string section, string key)
        {
            return (ConfigurationManager.GetSection(section) as NameValueCollection)?[key];
        }
    }
}
