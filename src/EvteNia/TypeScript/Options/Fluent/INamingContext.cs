namespace EvteNia.TypeScript.Options.Fluent
{
    /// <summary>
    /// Provides context for a name transformation.
    /// </summary>
    public interface INamingContext
    {
        /// <summary>
        /// The type name to transform. (For paths is the fully qualified class name).
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// The filename to transform.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// The path to transform.
        /// </summary>
        string Path { get; }
    }
}
