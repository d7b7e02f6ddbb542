/*
 * Declares a class with only an empty public constructor and no state.
 */
namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    public class VideoScriptContext
    {
        public VideoScriptContext()
        {
        }
    }
}
