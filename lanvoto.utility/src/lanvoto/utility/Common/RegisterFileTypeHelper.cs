/*
 * FileTypeRegister背后的注册表操作：类项位于HKEY_CLASSES_ROOT\CLSID\{classId}之下
 * (名称、DefaultIcon、InprocServer32 = dll)，扩展名键的默认值为类id
 */
using Microsoft.Win32;

namespace lanvoto.utility.Common
{
    public static class RegisterFileTypeHelper
    {
        public static void RegisterFileType(string classId, string friendlyName, string defaultIcon, string dllPath)
        {
            using (var key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + classId))
            {
                WriteClass(key, friendlyName, defaultIcon, dllPath);
            }
        }

        public static void RegisterExtNameToClsId(string classId, string extName)
        {
            using (var key = Registry.ClassesRoot.CreateSubKey(extName))
            {
                key.SetValue("", classId);
            }
        }

        // 类尚未注册时为false，由调用方完整注册
        public static bool UpdateFileTypeRegInfo(string classId, string friendlyName, string defaultIcon, string dllPath)
        {
            using (var key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + classId, true))
            {
                if (key == null)
                {
                    return false;
                }
                WriteClass(key, friendlyName, defaultIcon, dllPath);
                return true;
            }
        }

        // 扩展名未关联到类时为null
        public static FileTypeRegInfo GetFileTypeRegInfo(string extName)
        {
            using (var extKey = Registry.ClassesRoot.OpenSubKey(extName))
            {
                var classId = extKey?.GetValue("") as string;
                if (string.IsNullOrEmpty(classId))
                {
                    return null;
                }
                var info = new FileTypeRegInfo { ExtName = extName, ClassId = classId };
                using (var key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + classId))
                {
                    if (key != null)
                    {
                        info.FriendlyName = key.GetValue("") as string;
                        info.DefaultIcon = Registry.GetValue(key.Name + @"\DefaultIcon", "", null) as string;
                        info.DllPath = Registry.GetValue(key.Name + @"\InprocServer32", "", null) as string;
                    }
                }
                return info;
            }
        }

        // 扩展名指向该类id且类项存在时为true
        public static bool RegisterFileTypeHelperExists(string extName, string classId)
        {
            using (var extKey = Registry.ClassesRoot.OpenSubKey(extName))
            using (var key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + classId))
            {
                return key != null && extKey != null && (extKey.GetValue("") as string) == classId;
            }
        }

        private static void WriteClass(RegistryKey key, string friendlyName, string defaultIcon, string dllPath)
        {
            key.SetValue("", friendlyName ?? "");
            using (var icon = key.CreateSubKey("DefaultIcon"))
            {
                icon.SetValue("", defaultIcon ?? "");
            }
            using (var server = key.CreateSubKey("InprocServer32"))
            {
                server.SetValue("", dllPath ?? "");
            }
        }
    }
}
