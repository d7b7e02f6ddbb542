/*
 * Wraps RegisterFileTypeHelper so callers pass one FileTypeRegInfo instead of separate fields.
 */
namespace lanvoto.utility.Common
{
    public class FileTypeRegister
    {
        /// <summary>
        /// 注册文件类型
        /// </summary>
        public static void RegisterFileType(FileTypeRegInfo regInfo)
        {
            // Registration takes two steps: the class entry is written first, then the extension
            // is pointed at that class id.
            RegisterFileTypeHelper.RegisterFileType(regInfo.ClassId, regInfo.FriendlyName, regInfo.DefaultIcon, regInfo.DllPath);

            RegisterFileTypeHelper.RegisterExtNameToClsId(regInfo.ClassId, regInfo.ExtName);
        }

        /// <summary>
        /// 更新文件的注册信息，如更新默认图标
        /// </summary>
        public static bool UpdateFileTypeRegInfo(FileTypeRegInfo regInfo)
        {
            return RegisterFileTypeHelper.UpdateFileTypeRegInfo(regInfo.ClassId, regInfo.FriendlyName, regInfo.DefaultIcon, regInfo.DllPath);
        }

        /// <summary>
        /// 注册或更新文件类型
        /// </summary>
        public static void RegisterOrUpdateFileType(FileTypeRegInfo regInfo)
        {
            // Update is tried first, and a full registration runs only when it reports false, so
            // an entry that updates is not registered again.
            if (UpdateFileTypeRegInfo(regInfo) == false)
            {
                RegisterFileType(regInfo);
            }
        }

        public static FileTypeRegInfo GetFileTypeRegInfo(string extendName)
        {
            return RegisterFileTypeHelper.GetFileTypeRegInfo(extendName);
        }

        public static bool FileTypeRegistered(string extendName)
        {
            var fileRegInfo = RegisterFileTypeHelper.GetFileTypeRegInfo(extendName);
            if (fileRegInfo != null)
            { 
                // Registered means the lookup found info and the helper confirms the
                // extension-to-class-id link exists; a failed lookup returns false.
                return RegisterFileTypeHelper.RegisterFileTypeHelperExists(fileRegInfo.ExtName, fileRegInfo.ClassId);
            }
            else
            {
                return false;
            }
        }
    }
}
