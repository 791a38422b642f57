using System.Collections.Generic;

namespace EvteNia.TypeScript.Http.Shared
{
    /// <summary>
    /// Provides context information related to method name generation, including information about the operation, the
    /// target client and all the known operations.
    /// </summary>
    public interface IMethodNameContext
    {
        /// <summary>
        /// Gets information about the current operation that the library is trying to generate the method name for.
        /// </summary>
        IOperationInfo CurrentOperation { get; }

        /// <summary>
        /// Gets information about the HTTP client that the operation is a part of.
        /// </summary>
        IHttpClientClass ServiceClass { get; }

        /// <summary>
        /// Gets information about all the known operations in the context.
        /// </summary>
        IReadOnlyList<IOperationInfo> AllServiceOperations { get; }

        /// <summary>
        /// The method name the generator uses when no rule from WithMethodNames is given. A rule
        /// may return it unchanged to keep the default for a given operation.
        /// </summary>
        string DefaultMethodName { get; }
    }
}
