using System.Threading;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking
{
    /// <summary>
    /// Watch mode: runs the generation once, then again each time the source file changes. Changes
    /// that follow each other within the delay (in milliseconds) start one run, after the last of
    /// them. The watch stops when the process exits.
    /// </summary>
    internal class DeferredHandler : DelayedHandler
    {
        private readonly ExecuteHandler _executeHandler;
        private readonly IFileChangeNotifier _fileChangeNotifier;
        private readonly IProcessExitNotifier _processExitNotifier;
        private readonly ContextRegistration _configuration;
        private readonly object _gate = new object();
        private Timer? _timer;

        public DeferredHandler(ExecuteHandler executeHandler, IFileChangeNotifier fileChangeNotifier, IProcessExitNotifier processExitNotifier, ContextRegistration configuration)
        {
            _executeHandler = executeHandler;
            _fileChangeNotifier = fileChangeNotifier;
            _processExitNotifier = processExitNotifier;
            _configuration = configuration;
        }

        public void Execute(int delay)
        {
            _executeHandler.Execute();

            // Without a source file there is nothing to watch, so the single run above is all.
            if (string.IsNullOrEmpty(_configuration.SourceDirectory))
                return;

            _fileChangeNotifier.Changed += (sender, args) =>
            {
                lock (_gate)
                {
                    _timer?.Dispose();
                    _timer = new Timer(_ => _executeHandler.Execute(), null, delay, Timeout.Infinite);
                }
            };
            _processExitNotifier.Exited += (sender, args) =>
            {
                lock (_gate)
                {
                    _timer?.Dispose();
                    _timer = null;
                }
            };
            _processExitNotifier.Subscribe();
            _fileChangeNotifier.Watch(_configuration.SourceDirectory!);
        }
    }
}
