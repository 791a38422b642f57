using System;
using Annotations;

namespace App.Extensions
{
    internal interface ICommandRunner
    {
        void RunWithTimeout(Action<CompletionArgs> onResult, int eventTimeoutMs = 1000);
    }
}
