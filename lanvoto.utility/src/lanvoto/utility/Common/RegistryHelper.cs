/*
 * Associates the application's package extensions with an icon and an open command under
 * HKEY_CLASSES_ROOT. RegistFileFormat registers seven extensions on a background thread, and each
 * RegistStartPackage call opens or creates the extension, DefaultIcon and shell\open\Command keys
 * and writes their default values.
 */
using Microsoft.Win32;
using System;
using System.Threading;

namespace lanvoto.utility.Common
{
    public class RegistryHelper
    {
        public static void RegistFileFormat()
        {
            var connector = typeof(RegistryHelper).GetHashCode().ToString();
            // Registry writes run off the calling thread so they do not block it; as a background
            // thread it does not keep the process alive on exit.
            Thread th = new Thread(() =>
            {
                RegistStartPackage(".pkg", "Document.ico");
                RegistStartPackage(".pklive", "Live.ico");
                RegistStartPackage(".pkjiaoan", "Document.ico");
                RegistStartPackage(".pkshiti", "Document.ico");
                RegistStartPackage(".pkzixi", "Document.ico");
                RegistStartPackage(".pkshipin", "Movie.ico");
                RegistStartPackage(".pktuwen", "Image.ico");
            }) { IsBackground = true };
            th.Name = connector;
            th.Start();
        }

        /// <summary>
        ///  注册打开文件的程序到windows电脑系统，就是设置该程序为指定文件的默认打开程序
        /// </summary>
        /// <param name="packageFormat">文件格式</param>
        /// <param name="icoName">图标文件名</param>
        public static void RegistStartPackage(string packageFormat, string icoName = "logo.ico")
        {
            // Any exception, such as lacking rights to write HKEY_CLASSES_ROOT, is swallowed,
            // leaving that extension unregistered while the remaining calls still run.
            try
            {
                //注册后缀
                RegistryKey classPackage = Registry.ClassesRoot.OpenSubKey(packageFormat, true);
                // Each key is opened writable first and created only when absent, so repeated runs
                // overwrite values instead of failing.
                if (classPackage == null)
                    classPackage = Registry.ClassesRoot.CreateSubKey(packageFormat);

                // With StartupPath "C:\App\" and "Live.ico", the trailing backslash is trimmed and
                // the icon value becomes "C:\App\res\Live.ico".
                RegistryKey icoPackage = classPackage.OpenSubKey("DefaultIcon", true);
                if (icoPackage == null)
                    icoPackage = classPackage.CreateSubKey("DefaultIcon");
                //该文件自定义关联图标
                icoPackage.SetValue("", Setting.StartupPath.TrimEnd('\\') + @"\res\" + icoName);
                icoPackage.Close();

                //注册打开类型
                RegistryKey startPackage = classPackage.OpenSubKey(@"shell\open", true);
                if (startPackage == null)
                {
                    startPackage = classPackage.CreateSubKey(@"shell\open");
                }
                //注册打开方式
                RegistryKey openPackage = startPackage.OpenSubKey("Command", true);
                if (openPackage == null)
                {
                    openPackage = startPackage.CreateSubKey("Command");
                }

                // Both the executable and %1 are quoted; Windows replaces %1 with the opened
                // file's path, so paths with spaces arrive as one argument.
                openPackage.SetValue("", "\"" + Setting.AppUIPath + "\" \"%1\"");
                openPackage.Close();
                startPackage.Close();
                classPackage.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
