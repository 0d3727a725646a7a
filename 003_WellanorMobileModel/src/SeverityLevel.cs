/*
 * Log severity levels: Debug 0, Info 1, Warn 2, Error 3.
 */
namespace Wellanor.Mobile.Model
{
    public enum SeverityLevel
    {
        Debug = 0,
        Info,
        Warn,
        Error
    }
}
