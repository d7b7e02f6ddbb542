/*
 * Registry work behind FileTypeRegister: the class entry lives under HKEY_CLASSES_ROOT\CLSID\{classId}
 * (name, DefaultIcon, InprocServer32 = dll), and the extension key's default value names the class id.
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

        // False when the class is not registered yet, so the caller registers it in full.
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

        // Null when the extension is not linked to a class.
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

        // True when the extension points at the class id and the class entry exists.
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
