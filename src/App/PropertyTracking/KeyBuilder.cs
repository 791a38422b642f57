using App.Extensions;
using Builders;

namespace App.PropertyTracking;

internal class KeyBuilder(CodeItem selectorBuilder) : IKeyBuilder, IFluentBuilder<IKeyBuilder>
{
    private readonly CodeItem _builder = selectorBuilder;

    public IKeyBuilder AddKeyByName(string name)
    {
        // The name is joined to the item's base path, while AddKeyByValue stores its value as
        // given.
        _builder.SetKey(PathExtensions.CombinePath(_builder.GetBasePath(), name));
        return this;
    }

    public IKeyBuilder AddKeyByValue(DefaultValue value)
    {
        _builder.SetKey(value);
        return this;
    }
}
