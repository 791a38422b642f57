/*
 * Logs info and warning messages; isDebug is false when it is omitted.
 */
namespace App.Extensions
{
    internal interface ILogger
    {
        void LogInfo(string message, bool isDebug = false);

        void LogWarning(string message, bool isDebug = false);
    }
}
