/*
 * Enumerates the two account kinds, telNum and email.
 */
namespace WELDEDEX.TeacherSpace.Core.Model
{
    public enum AccountEnum
    {
        telNum,
        email
    }
}
