using Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public static class ResourceHelp
    {
        /// <summary>
        /// 用本机的PowerPoint/WPS打开再关闭一个PPT，打不开时抛出异常（COMException）
        /// </summary>
        public static void OpenPPT(string fileName)
        {
            var app = new PowerPoint.ApplicationClass();
            var presentation = app.Presentations.Open(fileName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
            presentation.Close();
        }
    }
}
