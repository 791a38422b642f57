/*
 * Holds a custom type template and the placeholder items gathered by an optional configuration
 * callback, and packs both into an ExtensionResult.
 */
using System;
using System.Collections.Generic;

using Annotations;
using App.OpenApi.Models;
using App.PropertyTracking;
using Builders;

namespace App.OpenApi.Filters;

internal class TypeTemplateBuilder : RootOptions
{
    /// <inheritdoc />
    public void Configure(string customTypeTemplate, Action<IValueWriter> configureAction)
    {
        if (string.IsNullOrWhiteSpace(customTypeTemplate))
            throw new ArgumentNullException("typeTemplate");

        _customTypeTemplate = customTypeTemplate;
        // With a null action the placeholder list keeps its earlier value, which starts as an
        // empty list.
        if (configureAction != null)
        {
            PlaceholderRegistry options = new();

            configureAction(options);

            _propertiesToRemove = new List<ItemInfo>(options.Placeholders());
        }
    }

    /// <inheritdoc />
    public ExtensionResult Build()
    {
        // Build must follow a successful Configure; Configure also rejects whitespace-only
        // templates.
        if (string.IsNullOrWhiteSpace(_customTypeTemplate))
            throw new InvalidOperationException("Type template must be set before building");

        return new ExtensionResult(_customTypeTemplate, _propertiesToRemove);
    }

    private string? _customTypeTemplate;
    private List<ItemInfo>? _propertiesToRemove = new List<ItemInfo>();
}
