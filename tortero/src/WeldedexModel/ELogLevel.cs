/*
 * Log levels and event kinds with fixed values; Error is zero, so an unset ELogLevel reads as
 * Error.
 */
namespace IxneRix.WeldedexModel
{
    public enum ELogLevel
    {
        Error = 0,       
        Info = 1,        
        Install = 2,       
        Login = 3,        
        Logout = 4,      
        Warn = 5,        
        FATAL = 6,       
        Debug = 7
    }
}
