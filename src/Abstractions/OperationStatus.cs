namespace Abstractions
{
    /// <summary>
    /// The status an <see cref="OperationResult"/> reports; its default value is the status of a
    /// failure created without one.
    /// </summary>
    internal enum OperationStatus
    {
    }

    /// <summary>
    /// The security settings an <see cref="EndpointSpec"/> carries, null until set.
    /// </summary>
    internal class SecurityOptions
    {
    }
}
