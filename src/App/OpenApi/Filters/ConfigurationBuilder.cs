using System;

using App.Extensions;

using App.OpenApi.Models;

using App.PropertyTracking;

using Builders;

namespace App.OpenApi.Filters;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="ExtractedItem"/>.
/// </summary>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ConfigurationBuilder(CodeItem options) : ExtractedItem, IHeaderBuilder<ExtractedItem>, ISubscribable<ExtractedItem>, IServiceScope<ExtractedItem>
{
    /// <inheritdoc />
    public ExtractedItem Configure(Action<IKeyBuilder> sc)
    {
        // The wrapper edits the shared code item directly, so the callback's changes remain after
        // it returns.
        KeyBuilder s = new(options);

        sc(s);

        return this;
    }

    /// <inheritdoc />
    public ExtractedItem Configure(Action<IEmitArgs> sc)
    {
        // Same shared item as the global options, so both Configure calls accumulate settings on
        // one object.
        PartBuilder s = new(options);

        sc(s);

        return this;
    }

    /// <inheritdoc />
    public ExtractedItem Configure(string modelNamePath, string? path = null, string? fileName = null)
    {
        // The name is set first because the default path and default file name are both derived
        // from it.
        options.SetName(modelNamePath);
        // Without an explicit path, the model name is used as the path.
        options.SetPath(path ?? options.GetName());
        options.SetFileName(fileName ?? options.GetDefaultFileName());

        return this;
    }
}
