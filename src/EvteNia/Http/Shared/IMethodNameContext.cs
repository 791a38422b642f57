using System.Collections.Generic;
using EvteNia.Http.Shared;


namespace EvteNia.Http.Shared;

/// <summary>
/// Provides access to method name configuration in fluent Http options.
/// Defines the interface for configuring how service methods are named in generated HTTP clients.
/// </summary>
public interface IMethodNameContext
{
    /// <summary>
    /// Context passed to method-name rules. DefaultMethodName is the name used when the rule does
    /// not change it.
    /// </summary>
    IOperationInfo CurrentOperation { get; }

    IHttpClientClass ServiceClass { get; }

    /// <summary>
    /// Lets a rule compare against sibling operations, for example to avoid duplicate names within
    /// one client class.
    /// </summary>
    IReadOnlyList<IOperationInfo> AllServiceOperations { get; }

    string DefaultMethodName { get; }

}

public interface IOperationInfo
{
    string OperationId { get; }

    string HttpMethod { get; }

    string Summary { get; }

    string Description { get; }

}

public interface IHttpClientClass
{
    string Name{ get; }
}
