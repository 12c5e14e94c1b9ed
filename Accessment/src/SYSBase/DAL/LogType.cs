/*
 * Severity tags accepted by the system service's WriteLog operations.
 */
namespace SYSBase.DAL
{
    public enum LogType
    {
        Debug,
        Error,
        Info,
        Fatal,
        Warn
    }
}
