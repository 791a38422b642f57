/*
 * Measures one timed interval in milliseconds; each Start discards the previous measurement, and
 * the reading stays zero until Start has been called.
 */
using System.Diagnostics;
using App.Extensions;

namespace App.PropertyTracking
{
    internal class ElapsedTimer : IExecutionTimer
    {
        private Stopwatch stopwatch;

        public void Start()
        {
            stopwatch = new Stopwatch();
            stopwatch.Start();
        }

        public void Stop()
        {
            stopwatch.Stop();
        }

        public long ElapsedMilliseconds => stopwatch?.ElapsedMilliseconds ?? 0L;
    }
}
