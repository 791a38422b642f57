/*
 * A single parameterless Execute action that returns nothing to the caller.
 */
namespace App.Extensions
{
    internal interface ExecuteHandler
    {
        void Execute();
    }
}
