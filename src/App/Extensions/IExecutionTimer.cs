namespace App.Extensions
{
    /// <summary>
    /// Measures how long one generation run takes.
    /// </summary>
    internal interface IExecutionTimer
    {
        void Start();

        void Stop();

        long ElapsedMilliseconds { get; }
    }
}
