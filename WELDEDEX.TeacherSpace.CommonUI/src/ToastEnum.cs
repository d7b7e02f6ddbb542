/*
 * Icon kinds for toast messages; aliases such as Fail share Error's value and compare equal to it.
 */
namespace WELDEDEX.TeacherSpace.CommonUI
{
    public class ToastEnum
    {
        public enum ImageEnum
        {
            Success,
            Warning,
            Loading,
            EventMsg,
            Error,
            // 外壳和课程部分对相同图标使用的名称
            正确 = Success,
            错误 = Error,
            Fail = Error,
            XWW = Warning,
        }
    }
}
