using System;

namespace EvteNia.TypeScript.Options.Fluent.Contexts
{
    /// <summary>
    /// Represents an object capable of working with file management.
    /// </summary>
    /// <typeparam name="TOptions">The options type returned.</typeparam>
    public interface IFileManagementContext<out TOptions>
    {
        /// <summary>
        /// Provides access to configuring how file management is done.
        /// </summary>
        /// <param name="configure">A delegate for configuring.</param>
        /// <returns>The options object.</returns>
        TOptions WithFileManagement(Action<IFileManagementBuilder> configure);
    }
}
