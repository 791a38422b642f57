/*
 * Fluent sink that turns names, tag lists, type lists and callback-built placeholder sets into
 * entries on one shared CodeItem, returning itself after each call so calls chain. Dependency
 * calls append PageTags to the item's dependencies, imports add their model to its custom files,
 * and the other Add overloads append ItemSetBase or Bundle entries to its Items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;
using App.Files;
using Builders;
using Configuration;

namespace App.PropertyTracking;

internal class PartBuilder(CodeItem builder) : IEmitArgs, IFilterSink<IEmitArgs>
{
    private readonly CodeItem _builder = builder;

    public IEmitArgs AddDependency(string name)
    {
        List<PageTags> dependencies = _builder.GetDependencies();
        PageTags tags = new PageTags();
        tags.SetTitle(name);
        dependencies.Add(tags);
        return this;
    }

    public IEmitArgs Add(string name, params string[] types)
    {
        List<PageTags> dependencies = _builder.GetDependencies();
        PageTags tags = new PageTags();
        tags.SetTitle(name);
        tags.SetTags(types.ToList());
        dependencies.Add(tags);
        return this;
    }

    public IEmitArgs Add(TypeDescriptor import)
    {
        CustomFile(import);
        return this;
    }

    private void CustomFile(TypeDescriptor import)
    {
        // The direct cast throws InvalidCastException for any TypeDescriptor that is not a
        // ViewModelBinder.
        ViewModelBinder customFile = (ViewModelBinder)import;
        _builder.GetCustomFiles().Add(customFile.GetModel());
    }

    public IEmitArgs Add(string name)
    {
        ItemSetBase item = new ItemSetBase();
        item.SetName(name);
        ItemSetBase part = item;
        _builder.Items.Add(part);
        return this;
    }

    public IEmitArgs Add(string name, IEnumerable<ITypeReference> types)
    {
        ItemSetBase item = new ItemSetBase();
        item.SetName(name);
        // Every reference must be a RecordWrapper or the cast throws during ToList; the stored
        // type is its Source.Relationship.
        item.SetTypes(types.Cast<RecordWrapper>().Select(_ => _.Source.Relationship).ToList<Type>());
        ItemSetBase part = item;
        _builder.Items.Add(part);
        return this;
    }

    public IEmitArgs Add(string name, IEnumerable<Type> types)
    {
        ItemSetBase item = new ItemSetBase();
        item.SetName(name);
        item.SetTypes(types.Select(ResolveType).ToList());
        ItemSetBase part = item;
        _builder.Items.Add(part);
        return this;
    }

    public IEmitArgs Add(string name, Action<IValueWriter> action)
    {
        PlaceholderRegistry registry = new PlaceholderRegistry();
        // The callback fills the registry before its placeholders are read, so the bundle holds
        // whatever the callback wrote.
        action(registry);
        Bundle bundle = new Bundle(name, registry.Placeholders());
        _builder.Items.Add(bundle);
        return this;
    }

    private Type ResolveType(Type type)
    {
        // An equivalent type already known to the item replaces the given one; SingleOrDefault
        // throws if two known types match, and with no match the given type is kept.
        return _builder.GetTypes().SingleOrDefault(_ => TypeExtensions.IsEquivalentTo(_.Relationship, type))?.Relationship ?? type;
    }
}
