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
        }
    }
}
