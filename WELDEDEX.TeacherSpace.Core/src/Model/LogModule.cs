/*
 * Names the two modules that a log entry can be attributed to, as an enum nested inside a holder
 * class.
 */
namespace WELDEDEX.TeacherSpace.Core.Model
{
    public class LogModule
    {
        public enum LogModuleEnum
        {
            WELDEDEXTeacherSpaceModule,
            LantevanEditionModule
        }
    }
}
