// Stand-in for CefSharp.Core (not served here): only the members this suite calls.
// Start-up settings and per-browser settings are kept as values; no browser process is started.
using System.Collections.Generic;

namespace CefSharp
{
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public class CefSettings
    {
        public string CachePath { get; set; }

        public List<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme)
        {
            CefCustomSchemes.Add(scheme);
        }
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }

        public string DomainName { get; set; }

        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    public enum CefState
    {
        Default,
        Enabled,
        Disabled
    }

    public class BrowserSettings
    {
        public CefState FileAccessFromFileUrls { get; set; }

        public CefState UniversalAccessFromFileUrls { get; set; }
    }
}
