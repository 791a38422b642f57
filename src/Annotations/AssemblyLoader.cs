/*
 * Declares one contract that turns raw bytes into a loaded Assembly.
 */
using System.Reflection;

namespace Annotations
{
    internal interface AssemblyLoader
    {
        Assembly LoadWithFallback(byte[] raw);
    }
}
