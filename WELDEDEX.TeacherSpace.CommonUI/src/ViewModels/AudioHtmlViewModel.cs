/*
 * Converts a local audio path under the application folder into a web address for playback, and
 * stores other paths unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;


using Prism.Regions;
using Prism.Mvvm;
using WELDEDEX.TeacherSpace.Common;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class AudioHtmlViewModel : BindableBase
    {
        private string fileName;

        private static string appPath = Application.ResourceAssembly.GetDirectoryPathOrNull();
        //音频地址源
        public string FileName
        {
            get { return fileName; }
            set
            {
                string filepath = value;
                // For appPath C:\App, the value C:\App\temp\a\b.mp3 becomes a/b.mp3 appended to
                // the fixed host. Paths without appPath pass through unchanged, and a null value
                // throws here.
                if (filepath.IndexOf(appPath) > -1) {
                    filepath = "http://weldedex-temp/"+value.Replace(System.IO.Path.Combine(appPath, "temp"), "").Replace('\\', '/').TrimStart(new char[] { '/' });
                }
                SetProperty(ref fileName, filepath);
            }
        }

    }

}
