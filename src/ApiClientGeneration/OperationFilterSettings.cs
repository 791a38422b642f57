/*
 * Holds settable OpenAPI options: an enabled flag, a strict flag, and predicates that filter
 * operations and headers by their context.
 */
using System;
using App.Files;
using App.OpenApi.Models;
using EvteNia.OpenApi.Models;

namespace ApiClientGeneration
{
    internal class OperationFilterSettings : IOpenApiOptions
    {
        public bool IsEnabled { get; set; }

        public Func<IOperationContext, bool> OperationFilter { get; set; }

        public Func<IHeaderFilterContext, bool> HeaderFilter { get; set; }

        public bool IsStrict { get; set; }
    }
}
