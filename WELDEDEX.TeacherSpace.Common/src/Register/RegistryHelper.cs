/*
 * Registers a file extension under HKEY_CLASSES_ROOT so that opening such a file runs a given
 * executable with the file's path as its argument. Any existing keys for the extension and for its
 * type name are deleted and rebuilt. The shell\open\command chain is then created one level at a
 * time through OpenAndRelease. The write needs write access to the classes root.
 */
using Microsoft.Win32;

namespace WELDEDEX.TeacherSpace.Common.Register
{
    public class RegistryHelper
    {
        //对所有类注册文件，参数是注册文件类型名(包括“.”)-fileType,注册文件类型的父键名和自定义注册文件类型注册键名
        public static void SetOpenFile(string fileType, string appPath)
        {
            RegistryKey regClasses = Registry.ClassesRoot.OpenSubKey("", true);
            RegistryKey w3ch = regClasses.OpenSubKey(fileType, true);

            if (w3ch != null) { w3ch.Dispose(); regClasses.DeleteSubKeyTree(fileType); }
            regClasses.CreateSubKey(fileType).Dispose();//创建指定的扩展名---此时在ClassesRoot下有了注册的键fileType
            w3ch = regClasses.OpenSubKey(fileType, true);

            string fileTypeNoPoint = fileType.Trim(new char[] { '.' });
            // For example, fileType .abc gives the type key ExecWELDEDEXabc; Trim strips dots only
            // at the two ends.
            string typeKeyName = "ExecWELDEDEX" + fileTypeNoPoint;

            w3ch.SetValue("", typeKeyName);//设定键fileType的默认值 	
            w3ch.Dispose();
            w3ch = regClasses.OpenSubKey(typeKeyName, true);
            if (w3ch != null)
            {
                w3ch.Dispose();
                regClasses.DeleteSubKeyTree(typeKeyName);
            }
            regClasses.CreateSubKey(typeKeyName).Dispose();//创建指定的扩展名的上级键---此时在ClassesRoot下有最终注册的键	

            w3ch = regClasses.OpenSubKey(typeKeyName, true);
            w3ch.CreateSubKey("shell").Dispose();//创建shell键
            w3ch = OpenAndRelease(w3ch, "shell");
            w3ch.CreateSubKey("open").Dispose();//创建open键
            w3ch = OpenAndRelease(w3ch, "open");
            w3ch.CreateSubKey("command").Dispose();//创建command键
            w3ch = OpenAndRelease(w3ch, "command");//打开操作文件的应用程序的路径名
            // Both the executable path and %1 are quoted, giving "appPath" "%1", so paths with
            // spaces stay one argument.
            string pathValue = '\u0022' + appPath + "\u0022" + " " + '\u0022' + "%1" + '\u0022';
            w3ch.SetValue("", pathValue);
            w3ch.Dispose();
            regClasses.Dispose();
        }

        /// <summary>
        /// Opens the named child for writing and disposes the parent, so the walk down the key
        /// chain holds one open key at a time. The caller owns the returned key.
        /// </summary>
        private static RegistryKey OpenAndRelease(RegistryKey parent, string name)
        {
            RegistryKey child = parent.OpenSubKey(name, true);
            parent.Dispose();
            return child;
        }
    }   
}
