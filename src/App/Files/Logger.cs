/*
 * Sends log lines with a fixed prefix to the message handler in ContextRegistration. Debug
 * messages pass only when Verbose is set, and nothing is sent while no handler is set.
 */
using Annotations;
using App.Extensions;

namespace App.Files
{
    internal class Logger : App.Extensions.ILogger
    {
        private readonly ContextRegistration _generationOptions;

        public Logger(ContextRegistration generationOptions)
        {
            _generationOptions = generationOptions;
        }

        public void LogInfo(string message, bool isDebug = false)
        {
            if (!isDebug || _generationOptions.Verbose)
            {
                _generationOptions.MessageHandler?.Invoke("[EvteNia] " + message);
            }
        }

        public void LogWarning(string message, bool isDebug = false)
        {
            if (!isDebug || _generationOptions.Verbose)
            {
                _generationOptions.MessageHandler?.Invoke("[EvteNia] ⚠ " + message);
            }
        }
    }
}
