/*
 * One parameterless Execute action that returns nothing to the caller.
 */
namespace App.Extensions
{
    internal interface BuildResult
    {
        void Execute();
    }
}
