namespace EvteNia.TypeScript.Http.Shared
{
    /// <summary>
    /// Provides access to the name that should be used as base name for all operation methods. This allows the provider
    /// to not have to implement calculation of the service name on its own. For instance for Angular calling the API
    /// 'TodoClient` will cause the operations to have the prefix `todo`, which allows stripping of the `client` part of
    /// the name.
    /// </summary>
    public interface IHttpClientClass
    {
        /// <summary>
        /// The name that operation method names are derived from, such as the service name with a
        /// client suffix stripped.
        /// </summary>
        string Name { get; }
    }
}
