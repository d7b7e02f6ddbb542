/*
 * Holds one shared, lazily created media player factory and one HTTP proxy manager for the
 * process, and builds media objects from that factory. CreateMedia is an extension method on a
 * factory. It passes each URL through GetDecryptedUrl, then wraps the result in a FileMedia along
 * with any option strings. Both lazy values are built on first property access, so callers need no
 * setup call.
 */
using System;

using SELMELIO.Logs;

using Implementation;
using Declarations;
using Declarations.Media;
using Declarations.Players;

namespace SELMELIO.SelvaRa.Common {
    public static class MediaPlayerHelper {

        #region Lazy
        /// <summary>
        /// Lazy&lt;T&gt; with no factory delegate builds the MediaPlayerFactory with its
        /// parameterless constructor on first access of PlayerFactory. By default that first
        /// creation is thread-safe.
        /// </summary>
        private static readonly Lazy<MediaPlayerFactory> mFactory = new Lazy<MediaPlayerFactory>();
        private static readonly Lazy<HttpProxyManager> mProxy = new Lazy<HttpProxyManager>(() => new HttpProxyManager());
        #endregion

        #region ReadOnly Properties
        public static MediaPlayerFactory PlayerFactory {
            #region Check Error
            #endregion
            get { return mFactory == null ? null : mFactory.Value; }
        }

        public static HttpProxyManager ResProxy {
            #region Check Error
            #endregion
            get { return mProxy == null ? null : mProxy.Value; }
        }

        private static Version mVlcVersion = null;

        /// <summary>  
        /// 获取VLC版本号  
        /// </summary>  
        public static Version VlcVersion {
            #region Check Error
            #endregion
            get { return mVlcVersion; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The mode argument is not read. Every call returns the same shared factory from
        /// PlayerFactory.
        /// </summary>
        public static IMediaPlayerFactory CreateFactory(MediaPlayerMode mode = default(MediaPlayerMode)) {
            return PlayerFactory;
        }

        public static string GetDecryptedUrl(string originalUrl) {
            #region Check Error
            #endregion
            // When the configuration helper reports debug mode for this type, the URL is returned
            // at once, before the scheme check.
            if (ConfigurationManagerHelper.IsDebugMode(typeof(MediaPlayerHelper))) { return originalUrl; }
            #region Check Error
            #endregion

            string decryptedUrl = originalUrl;
            // If the scheme check throws, the error is logged with both URLs and the current
            // decryptedUrl value is still returned. The call never throws from here.
            try {
                if (SchemeHelper.IsValidLantevanUri(originalUrl)) {
                }
            }
            catch(Exception err) {
                FileLogger.Debug(String.Format("originalUrl = {0}, current decrypted url = {1}, [err]: {2}", originalUrl, decryptedUrl, err.Message));
            }
            
            return decryptedUrl;
        }

        public static IMedia CreateMedia(this IMediaPlayerFactory factory, string url, params string[] param) {
            #region Check Error
            #endregion
            // Every URL opened through this extension goes through GetDecryptedUrl first, so the
            // debug-mode shortcut applies here too.
            string decryptedUrl = MediaPlayerHelper.GetDecryptedUrl(url);
            return new FileMedia(factory, decryptedUrl, param);
        }
        #endregion
    }

}
