/*
 * Collects OpenAPI options by writing each setting straight into the ItemBag supplied at
 * construction. Every method stores one value and returns this same builder, so calls can be
 * chained, and the bag holds the settings.
 */
using App.Bootstrap;
using EvteNia.OpenApi.Options;
using EvteNia.OpenApi.Options.Fluent;
using EvteNia.OpenApi.Models;
using System;

namespace App.OpenApi.Filters
{
    internal class OpenApiOptionsBuilder : IOpenApiOptionsBuilder
    {
        private readonly ItemBag _options;

        public OpenApiOptionsBuilder(ItemBag options)
        {
            // Rejecting a null bag here lets the With methods call it without checks.
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        public IOpenApiOptionsBuilder WithStrictValidation()
        {
            _options.SetEnabled(true);
            return this;
        }

        public IOpenApiOptionsBuilder WithOperationFilter(Func<IOperationContext, bool> filter)
        {
            _options.SetOperationFilter(filter);
            return this;
        }

        public IOpenApiOptionsBuilder WithHeaderFilter(Func<IHeaderFilterContext, bool> filter)
        {
            _options.SetHeaderFilter(filter);
            return this;
        }
    }
}
