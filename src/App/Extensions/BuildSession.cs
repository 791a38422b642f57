/*
 * Runs once and hands back its completion arguments through an out parameter.
 */
using Annotations;

namespace App.Extensions
{
    internal interface BuildSession
    {
        void ExecuteWithResult(out CompletionArgs args);
    }
}
