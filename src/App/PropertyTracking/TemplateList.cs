/*
 * Collects decorators as ItemSetBase entries in one private list, each add method appending a
 * single entry and returning this so calls chain. Names that are null, empty or whitespace, and
 * null type sequences, are rejected before anything is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;
using Builders;
using Configuration;

namespace App.PropertyTracking;

internal class TemplateList : IPropertyMetadata
{
    private readonly List<ItemSetBase> _decorators = new List<ItemSetBase>();

    /// <summary>
    /// Returns the list itself rather than a copy, so later additions are visible through it.
    /// </summary>
    public IEnumerable<ItemSetBase> GetDecorators()
    {
        return _decorators;
    }

    public IPropertyMetadata AddDecorator(string decorator)
    {
        if (string.IsNullOrWhiteSpace(decorator))
        {
            throw new ArgumentException("Decorator cannot be null or empty", nameof(decorator));
        }

        ItemSetBase item = new ItemSetBase();
        item.SetName(decorator);
        _decorators.Add(item);

        return this;
    }

    public IPropertyMetadata AddTemplateRefs(string template, IEnumerable<Type> types)
    {
        if (string.IsNullOrWhiteSpace(template))
        {
            throw new ArgumentException("Template cannot be null or empty", nameof(template));
        }

        if (types == null)
        {
            throw new ArgumentNullException(nameof(types));
        }

        ItemSetBase item = new ItemSetBase();
        item.SetName(template);
        // ToList makes a new list, so later changes to the caller's sequence do not reach this
        // entry.
        item.SetTypes(types.ToList());
        _decorators.Add(item);

        return this;
    }

    public IPropertyMetadata AddTemplateRefs(string template, IEnumerable<ITypeReference> types)
    {
        if (string.IsNullOrWhiteSpace(template))
        {
            throw new ArgumentException("Template cannot be null or empty", nameof(template));
        }

        if (types == null)
        {
            throw new ArgumentNullException(nameof(types));
        }

        // Converting before the item is built means a reference that is not a RecordWrapper throws
        // before any entry is added.
        List<Type> unboundTypeList = types.Cast<RecordWrapper>().Select(_ => _.Source.Relationship).ToList<Type>();

        ItemSetBase item = new ItemSetBase();
        item.SetName(template);
        item.SetTypes(unboundTypeList);
        _decorators.Add(item);

        return this;
    }
}
