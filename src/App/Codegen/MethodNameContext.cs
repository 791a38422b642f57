/*
 * Bundles what a method naming callback receives: the operation being named, its service class,
 * all operations of that service and a fallback name. The values are fixed at construction and are
 * only read afterwards, which fits the IMethodNameContext input of
 * AngularOptions.MethodNameResolver.
 */
#nullable disable
using System;
using System.Collections.Generic;
using EvteNia.Http.Shared;

namespace App.Codegen;

internal class MethodNameContext : IMethodNameContext
{
    private readonly IOperationInfo currentOperation;

    private readonly IHttpClientClass serviceClass;

    private readonly IReadOnlyList<IOperationInfo> allServiceOperations;

    private readonly string defaultMethodName;

    public IOperationInfo CurrentOperation => currentOperation;

    public IHttpClientClass ServiceClass => serviceClass;

    public IReadOnlyList<IOperationInfo> AllServiceOperations => allServiceOperations;

    public string DefaultMethodName => defaultMethodName;

    /// <summary>
    /// Each argument is checked, so no property returns null, although an empty operation list or
    /// an empty default name is still accepted.
    /// </summary>
    public MethodNameContext(IOperationInfo currentOperation, IHttpClientClass serviceClass, IReadOnlyList<IOperationInfo> allServiceOperations, string defaultMethodName)
    {
        this.currentOperation = currentOperation ?? throw new ArgumentNullException("currentOperation");
        this.serviceClass = serviceClass ?? throw new ArgumentNullException("serviceClass");
        this.allServiceOperations = allServiceOperations ?? throw new ArgumentNullException("allServiceOperations");
        this.defaultMethodName = defaultMethodName ?? throw new ArgumentNullException("defaultMethodName");
    }
}
