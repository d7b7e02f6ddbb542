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
            // names used by the shell and the course part for the same icons
            正确 = Success,
            错误 = Error,
            Fail = Error,
            XWW = Warning,
        }
    }
}
