namespace Annotations
{
    /// <summary>
    /// The name resolver that import statements use; it resolves names as any INameResolver does.
    /// </summary>
    internal interface IImportNameResolver : INameResolver
    {
    }
}
