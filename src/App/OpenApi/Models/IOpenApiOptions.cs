using System;
using EvteNia.OpenApi.Models;

namespace App.OpenApi.Models
{
    /// <summary>
    /// The OpenAPI reading options that Load receives: strict validation and the operation and
    /// header filters.
    /// </summary>
    internal interface IOpenApiOptions
    {
        bool IsStrict { get; }

        bool IsEnabled { get; }

        Func<IOperationContext, bool> OperationFilter { get; }

        Func<IHeaderFilterContext, bool> HeaderFilter { get; }
    }
}
