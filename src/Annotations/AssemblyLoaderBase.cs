/*
 * Declares two separate ways of getting an Assembly from raw bytes.
 */
using System.Reflection;

namespace Annotations
{
    internal interface AssemblyLoaderBase
    {
        Assembly LoadAssembly(byte[] raw);

        Assembly LoadReflectionOnly(byte[] raw);
    }
}
