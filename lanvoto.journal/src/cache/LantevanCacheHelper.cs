/*
 * Loads text or image files into the in-process ASP.NET runtime cache, decrypting them on request,
 * and returns the cached string or a decoded BitmapImage. The CacheData overloads check the cache
 * first. On a miss, or whenever a dependency is given, they read the file, decrypt it and store it
 * through Add, and every write ends in Set. Add turns a seconds count and the isAbsulute flag into
 * an absolute or a sliding expiry. Get, Set and Remove each pass the key through GetMd5 once, so a
 * key that was already hashed gets hashed again.
 */
using SELMELIO.Utilities;
using lanvoto.utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace lanvoto.cache
{
    internal class LantevanCacheHelper
    {
        static LantevanCacheHelper()
        {
            CacheLocker = new object();
            keyPaths = new Dictionary<string, string[]>();
            ImagePaths = new List<string>();
            io = new Md5Helper();
            im = new EncryptorHelper();
            ip = new JsonHelper();
        }
        /// <summary>
        /// Held only around inserts. The Get before it runs outside the lock, so two callers can
        /// both miss and both load the file, and the later Insert replaces the earlier entry.
        /// </summary>
        private static object CacheLocker;
        private static Dictionary<string, string[]> keyPaths = null;
        private static List<string> ImagePaths = null;
        /// <summary>
        /// ItemRemovedCallback calls these subscribers with the removed key as the sender.
        /// </summary>
        public static System.EventHandler<CacheRemovedEventArgs> CacheItemRemovedHandler;

        private static readonly EncryptorHelper im;
        internal static EncryptorHelper EncryptorInstance
        {
            get { return im; }
        }

        private static readonly Md5Helper io;
        public static Md5Helper Md5Instance
        {
            get { return io; }
        }

        private static readonly JsonHelper ip;
        public static JsonHelper JsonInstance
        {
            get { return ip; }
        }

        /// <summary>
        /// Pre-hashing the key means the entry sits under GetMd5 applied twice. A later Get or
        /// Remove must be given the once-hashed key to reach it.
        /// </summary>
        public static string CacheData(object key, object filePath, bool isEncrypt = true
            , CacheDependency cacheDependency = null, bool? isAbsulute = null
            , double seconds = 4 * 60 * 60, CacheItemPriority cacheItemPriority = CacheItemPriority.Normal)
        {
            key = Md5Instance.GetMd5(key as string);
            string cacheValue = Get(key) as string;
            // When isAbsulute is null or false the expiry will be sliding, and a zero duration
            // becomes 14400 seconds (4 × 60 × 60). With an absolute expiry a zero stays zero.
            bool flag = isAbsulute == null ? true : !(bool)isAbsulute;
            if (flag)
            {
                if (seconds == 0.0)
                {
                    seconds = 4 * 60 * 60;
                }
            }
            // A cached empty string counts as a miss. A non-null dependency forces a fresh read of
            // the file on every call.
            if (string.IsNullOrEmpty(cacheValue) || cacheDependency != null)
            {
                bool flag2 = false;
                // For a missing file the old entry is dropped and an empty string is cached
                // instead. Set accepts it because it is not null, and the next call treats it as a
                // miss again. Exceptions from Remove are swallowed.
                if (!File.Exists(filePath as string))
                {
                    cacheValue = string.Empty;
                    try
                    {
                        LantevanCacheHelper.Remove(key);
                    }
                    catch (Exception ex)
                    {
                        // ignored
                    }
                }
                else
                {
                    cacheValue = File.ReadAllText(filePath as string);
                    flag2 = isEncrypt;
                }
                // Only text actually read is decrypted, never the empty string stored for a
                // missing file.
                if (flag2)
                {
                    cacheValue = LantevanCacheHelper.EncryptorInstance.Decryptor(cacheValue);
                }
                lock (CacheLocker)
                {
                    LantevanCacheHelper.Add(key, cacheValue, cacheDependency, seconds, isAbsulute, cacheItemPriority);
                }
            }
            return cacheValue;
        }

        /// <summary>
        /// Uses an absolute expiry of the default 14400 seconds. A dependency that is not a
        /// CacheDependency becomes null, which removes the forced reload.
        /// </summary>
        public static string CacheData(object key, object filePath, object cacheDependency, bool isEncrypt = true)
        {
            return CacheData(key, filePath, isEncrypt, cacheDependency as CacheDependency, true);
        }

        /// <summary>
        /// The entry is also evicted when any of these files changes. The object must be a string
        /// array.
        /// </summary>
        public static string CacheDataWithDependency(object key, object filePath, object cacheDependencys, bool isEncrypt = true)
        {
            return CacheData(key, filePath, isEncrypt, new CacheDependency(cacheDependencys as string[]), true);
        }

        /// <summary>
        /// Follows the same load path as the text overload, with decryption off by default. It then
        /// decodes the text into a frozen BitmapImage of width by height, 125 by 166 by default.
        /// </summary>
        public static BitmapImage CacheData(object key, object imagePath, bool isEncrypt = false, int width = 125, int height = 166
            , CacheDependency cacheDependency = null, bool? isAbsulute = null
            , double seconds = 4 * 60 * 60, CacheItemPriority cacheItemPriority = CacheItemPriority.Normal)
        {
            key = Md5Instance.GetMd5(key as string);
            var image = new BitmapImage();
            var imgdata = Get(key) as string;
            bool flag = isAbsulute == null ? true : !(bool)isAbsulute;
            if (flag)
            {
                if (seconds == 0.0)
                {
                    seconds = 4 * 60 * 60;
                }
            }
            if (string.IsNullOrEmpty(imgdata) || cacheDependency != null)
            {
                bool flag2 = false;
                if (!File.Exists(imagePath as string))
                {
                    imgdata = string.Empty;
                    try
                    {
                        LantevanCacheHelper.Remove(key);
                    }
                    catch (Exception ex)
                    {
                        // ignore
                    }
                }
                else
                {
                    imgdata = isEncrypt ? File.ReadAllText(imagePath as string) : System.Text.Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(imagePath as string));
                    flag2 = isEncrypt;
                }
                if (flag2)
                {
                    imgdata = LantevanCacheHelper.EncryptorInstance.Decryptor(imgdata);
                }
                lock (CacheLocker)
                {
                    LantevanCacheHelper.Add(key, imgdata, cacheDependency, seconds, isAbsulute, cacheItemPriority);
                }
            }
            // If width or height is zero or negative, or there is no data, the data is still
            // cached but an uninitialized image is returned.
            if (width > 0 && height > 0 && !string.IsNullOrEmpty(imgdata))
            {
                image.BeginInit();
                // Decrypted text is turned back into bytes as UTF-8; unencrypted data was stored
                // one character per byte and is turned back the same way. An empty string gives an empty stream.
                byte[] bytes = isEncrypt ? System.Text.UTF8Encoding.UTF8.GetBytes(imgdata) : System.Text.Encoding.GetEncoding(28591).GetBytes(imgdata);
                if (bytes.Length == 0)
                {
                    image.StreamSource = new System.IO.MemoryStream();
                }
                else
                {
                    image.StreamSource = new System.IO.MemoryStream(bytes);
                }
                image.DecodePixelHeight = height;
                image.DecodePixelWidth = width;
                image.EndInit();
                // Freezing makes the bitmap read-only so that threads other than its creator can
                // use it.
                image.Freeze();
            }
            return image;
        }

        public static bool Add(object key, object value)
        {
            // Stores with no expiry and NotRemovable priority. Set hashes the key once, so Get
            // with the same raw key finds it.
            return Set(key, value, null, System.Web.Caching.Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.NotRemovable, null);
        }

        /// <summary>
        /// Inserts only when nothing non-empty is cached, so an existing value is kept. The key is
        /// hashed like CacheData keys, and the entry depends on the one file at path. Always
        /// returns true.
        /// </summary>
        public static bool Add(object key, object value, object path)
        {
            key = Md5Instance.GetMd5(key as string);
            string value2 = Get(key) as string;
            if (string.IsNullOrEmpty(value2))
            {
                lock (CacheLocker)
                {
                    CacheDependency cacheDependency = new CacheDependency(path as string);
                    Set(key, value, cacheDependency, System.Web.Caching.Cache.NoAbsoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.NotRemovable, null);
                }
            }
            return true;
        }

        /// <summary>
        /// The dependency is built from a string array of file paths.
        /// </summary>
        public static bool AddWithPath(object key, object value, object paths)
        {
            return Set(key, value, new CacheDependency(paths as string[]), System.Web.Caching.Cache.NoAbsoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.NotRemovable, null);
        }

        public static bool AddWithDependency(object key, object value, object cacheDependency)
        {
            return Set(key, value, cacheDependency, System.Web.Caching.Cache.NoAbsoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.NotRemovable, null);
        }

        public static bool Add(object key, object value, object cacheDependency, CacheItemPriority cacheItemPriority)
        {
            // Sets an absolute expiry 14400 seconds from now.
            return Add(key, value, cacheDependency, 4 * 60 * 60, true, cacheItemPriority);
        }

        public static bool Add(object key, object value, double seconds, bool isAbsulute)
        {
            return Add(key, value, null, seconds, isAbsulute, CacheItemPriority.Normal);
        }

        /// <summary>
        /// With isAbsulute true the entry expires at now plus seconds. Otherwise a positive seconds
        /// gives a sliding expiry, and zero or less gives no time expiry. For example, 600 with
        /// false keeps the item while it is read at least every ten minutes.
        /// </summary>
        public static bool Add(object key, object value, object cacheDependency, double seconds, bool? isAbsulute, CacheItemPriority cacheItemPriority)
        {
            System.DateTime dateTime = System.Web.Caching.Cache.NoAbsoluteExpiration;
            System.TimeSpan timeSpan = System.Web.Caching.Cache.NoSlidingExpiration;
            if (isAbsulute == true)
            {
                dateTime = System.DateTime.Now.AddSeconds(seconds);
            }
            else if (seconds > 0)
            {
                timeSpan = System.TimeSpan.FromSeconds(seconds);
            }
            return Set(key, value, cacheDependency, dateTime, timeSpan, cacheItemPriority, null);
        }

        public static bool Add(object key, object value, double seconds, bool isAbsulute, CacheItemPriority cacheItemPriority)
        {
            return Add(key, value, null, seconds, isAbsulute, cacheItemPriority);
        }

        public static object Get(object key)
        {
            return GetPrivate(Md5Instance.GetMd5(key as string));
        }

        public static bool Exists(object key)
        {
            // A cached empty string still counts as existing. Only a missing entry returns false.
            return Get(key) != null;
        }

        public static bool Remove(object key)
        {
            System.Web.HttpRuntime.Cache.Remove(Md5Instance.GetMd5(key as string));
            // Returns true whether or not an entry was present.
            return true;
        }

        public static bool RemoveAll()
        {
            // These two literal keys are removed as given, without hashing.
            System.Web.HttpRuntime.Cache.Remove("NLIT_foreignlangcode");
            System.Web.HttpRuntime.Cache.Remove("SportImageRelativePath");
            // Removes every remaining runtime-cache entry, including ones stored by other code.
            var cacheEnumerator = System.Web.HttpRuntime.Cache.GetEnumerator();
            while (cacheEnumerator.MoveNext())
            {
                string key = (string)cacheEnumerator.Key;
                System.Web.HttpRuntime.Cache.Remove(key);
            }
            return true;
        }

        /// <summary>
        /// The key is hashed once more here. A null value is refused with false, and Insert
        /// replaces any entry already under the key.
        /// </summary>
        private static bool Set(object key, object value, object cacheDependency, System.DateTime dateTime, System.TimeSpan timeSpan, CacheItemPriority cacheItemPriority, object cacheItemRemovedCallback)
        {
            key = Md5Instance.GetMd5(key as string);
            if (value != null)
            {
                System.Web.HttpRuntime.Cache.Insert(key as string, value, cacheDependency as CacheDependency, dateTime, timeSpan, cacheItemPriority, cacheItemRemovedCallback as CacheItemRemovedCallback);
                return true;
            }
            return false;
        }

        private static object GetPrivate(object key)
        {
            return System.Web.HttpRuntime.Cache.Get(key as string);
        }

        /// <summary>
        /// Matches the CacheItemRemovedCallback signature and forwards the key as the sender with a
        /// fresh args object.
        /// </summary>
        public static void ItemRemovedCallback(object key, object value, CacheItemRemovedReason removedReason)
        {
            System.EventHandler<CacheRemovedEventArgs> eventHandler = CacheItemRemovedHandler;
            if (eventHandler != null)
            {
                CacheRemovedEventArgs args = new CacheRemovedEventArgs();
                eventHandler(key, args);
            }
        }
    }
}
