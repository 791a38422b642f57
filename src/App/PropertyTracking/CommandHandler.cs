/*
 * Records generated entities as in-memory results instead of writing files. It rebuilds the result
 * handler's entries, stops the timer, stores the elapsed milliseconds, and passes entries and time
 * to the optional progress callback.
 */
using System.Collections.Generic;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking
{
    /// <summary>
    /// Collects generated files as results and notifies the progress handler.
    /// </summary>
    internal class CommandHandler : ICommandHandler
    {
        private readonly ContextRegistration _configuration;
        private readonly ResultHandler _resultHandler;
        private readonly IExecutionTimer _timer;

        public CommandHandler(ContextRegistration configuration, ResultHandler resultHandler, IExecutionTimer timer)
        {
            _configuration = configuration;
            _resultHandler = resultHandler;
            _timer = timer;
        }

        public void WriteEntities(IEnumerable<ArtifactItem> entities)
        {
            // Clearing first means each call reports only its own entities, not those of earlier
            // calls.
            _resultHandler.Entries.Clear();

            foreach (var item in entities)
                _resultHandler.Entries.Add(new GeneratedFile(item.ClrType, item.Alias, item.Name, item.Namespace));

            _timer.Stop();
            _resultHandler.Ticks = _timer.ElapsedMilliseconds;

            var args = new CompletionArgs(_resultHandler.Entries, _resultHandler.Ticks);
            // With no progress handler set, the results are still stored but no one is notified.
            _configuration.ProgressHandler?.Invoke(args);
        }
    }
}
