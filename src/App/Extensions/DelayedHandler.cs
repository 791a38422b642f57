/*
 * One action whose Execute call takes its delay as an integer.
 */
namespace App.Extensions
{
    internal interface DelayedHandler
    {
        void Execute(int delay);
    }
}
