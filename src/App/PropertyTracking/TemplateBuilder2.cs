/*
 * Fluent sink that writes onto one ItemResolution and returns itself after each call so calls
 * chain. Plain names go to its column names, tag lists to its validators and imports to its
 * conventions. AddRegistration and AddTemplateWithTypeRefs append to its attributes, while
 * WithName and the remaining Add overloads append ItemSetBase or Bundle entries to its attribute
 * configs.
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

internal class TemplateBuilder2(ItemResolution builder) : IResponseFilter, IFilterSink<IResponseFilter>
{
    private readonly ItemResolution _builder = builder;

    public IResponseFilter Add(string name)
    {
        _builder.GetColumnNames().Add(name);
        return this;
    }

    public IResponseFilter Add(string name, params string[] types)
    {
        List<PageTags> validators = _builder.GetValidators();
        PageTags tags = new PageTags();
        tags.SetTitle(name);
        tags.SetTags(types.ToList());
        validators.Add(tags);
        return this;
    }

    public IResponseFilter Add(TypeDescriptor import)
    {
        CustomFile(import);
        return this;
    }

    private void CustomFile(TypeDescriptor import)
    {
        // Null imports and imports that are not ViewModelBinder are rejected with argument
        // exceptions naming the parameter, rather than failing inside a cast.
        if (import == null)
        {
            throw new ArgumentNullException(nameof(import));
        }

        ViewModelBinder customFile = import as ViewModelBinder;

        if (customFile == null)
        {
            throw new ArgumentException("Expected CustomFile implementation but got " + import.GetType().Name, nameof(import));
        }

        // The model is added only when the conventions lack it, so importing the same model twice
        // leaves one entry.
        if (!_builder.GetConventions().Contains(customFile.GetModel()))
        {
            _builder.GetConventions().Add(customFile.GetModel());
        }
    }

    public IResponseFilter AddRegistration(string name)
    {
        List<ItemSetBase> attributes = _builder.GetAttributes();
        ItemSetBase item = new ItemSetBase();
        item.SetName(name);
        attributes.Add(item);
        return this;
    }

    public IResponseFilter AddTemplateWithTypeRefs(string name, IEnumerable<Type> types)
    {
        List<ItemSetBase> attributes = _builder.GetAttributes();
        ItemSetBase item = new ItemSetBase();
        item.SetName(name);
        // The types are stored as given; only Add(string, IEnumerable<Type>) maps them through
        // ResolveType first.
        item.SetTypes(types.ToList());
        attributes.Add(item);
        return this;
    }

    public IResponseFilter AddTemplateWithTypeRefs(string name, IEnumerable<ITypeReference> types)
    {
        ItemSetBase item = new ItemSetBase();
        item.SetName(name);
        // Every reference must be a RecordWrapper or the cast throws during ToList.
        item.SetTypes(types.Cast<RecordWrapper>().Select(_ => _.Source.Relationship).ToList<Type>());
        ItemSetBase attribute = item;
        _builder.GetAttributes().Add(attribute);
        return this;
    }

    public IResponseFilter WithName(string name)
    {
        ItemSetBase item = new ItemSetBase();
        item.SetName(name);
        ItemSetBase template = item;
        _builder.AttributeConfigs.Add(template);
        return this;
    }

    public IResponseFilter Add(string name, IEnumerable<ITypeReference> types)
    {
        ItemSetBase item = new ItemSetBase();
        item.SetName(name);
        item.SetTypes(types.Cast<RecordWrapper>().Select(_ => _.Source.Relationship).ToList<Type>());
        ItemSetBase template = item;
        _builder.AttributeConfigs.Add(template);
        return this;
    }

    public IResponseFilter Add(string name, IEnumerable<Type> types)
    {
        ItemSetBase item = new ItemSetBase();
        item.SetName(name);
        item.SetTypes(types.Select(ResolveType).ToList());
        ItemSetBase template = item;
        _builder.AttributeConfigs.Add(template);
        return this;
    }

    public IResponseFilter Add(string name, Action<IValueWriter> action)
    {
        PlaceholderRegistry registry = new PlaceholderRegistry();
        // The callback must finish filling the registry before its placeholders are read into the
        // bundle.
        action(registry);
        Bundle bundle = new Bundle(name, registry.Placeholders());
        _builder.AttributeConfigs.Add(bundle);
        return this;
    }

    private Type ResolveType(Type type)
    {
        // Matches against the parents rather than a type list; SingleOrDefault throws if more than
        // one parent is equivalent, and an unmatched type is returned unchanged.
        return _builder.GetParents().SingleOrDefault(_ => TypeExtensions.IsEquivalentTo(_.Relationship, type))?.Relationship ?? type;
    }
}
