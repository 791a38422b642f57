/*
 * Fluent wrapper that writes a path and a content type into the CodeItem it was given, returning
 * itself so calls can chain.
 */
using App.Extensions;
using Builders;

namespace App.PropertyTracking;

internal class KeyBuilder(CodeItem selectorBuilder) : IKeyBuilder, IFluentBuilder<IKeyBuilder>
{
    private readonly CodeItem _builder = selectorBuilder;

    public IKeyBuilder WithTypeName(string name)
    {
        // Joins the name onto the base path read from the same item before storing the result as
        // the item's path.
        _builder.SetPath(PathExtensions.CombinePath(_builder.GetBasePath(), name));
        return this;
    }

    public IKeyBuilder WithDefault(DefaultValue value)
    {
        _builder.SetContentType(value);
        return this;
    }
}
