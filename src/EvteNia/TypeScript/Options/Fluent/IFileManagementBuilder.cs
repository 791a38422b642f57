namespace EvteNia.TypeScript.Options.Fluent
{
    /// <summary>
    /// Provides options related to managing the files.
    /// </summary>
    public interface IFileManagementBuilder
    {
        /// <summary>
        /// Removes all files from the destination before running the generator.
        /// </summary>
        /// <param name="clean">Whether to clean the destination.</param>
        /// <returns>The builder.</returns>
        IFileManagementBuilder CleanDestination(bool clean = true);

        /// <summary>
        /// Removes all files from one of the given folders (relative to the root) before running the 
        /// generator.
        /// </summary>
        /// <param name="directories">The directories to clean.</param>
        /// <returns>The builder.</returns>
        IFileManagementBuilder CleanDirectories(params string[] directories);

        /// <summary>
        /// Overwrites extsing files with updated versions. This is the default behavior. Note that if a given model has
        /// been deleted or renamed, the associated file will be cleaned up if <see cref="CleanDestination"/> has been
        /// specified. The state is persisted using the conventionally named _meta.json file.
        /// </summary>
        /// <returns>The builder.</returns>
        IFileManagementBuilder AlwaysOverwrite();

        /// <summary>
        /// Instructs the generator to only overwrite source files when they corresponds to generated types that have a
        /// different hash than what that the generator found in the previous run. The state is persisted using the
        /// conventionally named _meta.json file.
        /// </summary>
        IFileManagementBuilder OnlyWhenModelChanged();

        /// <summary>
        /// Instructs the generator to only generate source files that do not already exist. In combination with
        /// <see cref="CleanDestination"/> this provides a good combination for developer time experience and CI/CD
        /// scenarios.
        /// </summary>
        IFileManagementBuilder OnlyWhenNew();
    }
}
