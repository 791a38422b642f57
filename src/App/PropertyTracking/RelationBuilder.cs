/*
 * Records a relation between an owner and a target ItemResolution: dependent types are added to
 * both sides, while named properties and their rules are added only to the owner.
 */
using System;
using System.Collections.Generic;
using App.Extensions;
using Builders;
using Configuration;

namespace App.PropertyTracking;

internal class RelationBuilder(ItemResolution owner, ItemResolution target) : IRuleOptions
{
    private readonly ItemResolution _owner  = owner;
    private readonly ItemResolution _target = target;

    public IRuleOptions ForMember(ITypeReference reference)
    {
        // The reference must be a RecordWrapper or this cast throws; its Source.Relationship is
        // the type recorded on both sides.
        ItemSink type = ((RecordWrapper)reference).Source.Relationship;
        _target.GetDependentTypes().Add(type);
        _owner.GetDependentTypes().Add(type);
        return this;
    }

    public IRuleOptions ForType(Type type)
    {
        _target.GetDependentTypes().Add(type);
        _owner.GetDependentTypes().Add(type);
        return this;
    }

    public IRuleOptions ForProperty(string name, bool? required = null)
    {
        // Builds List<T> with T as the target's Relationship, so ForProperty describes a
        // collection of targets while WithName describes a single one.
        Type listType = typeof(List<>).MakeGenericType(_target.Relationship);
        PropertyAccessor property = new PropertyAccessor(_owner.Relationship, listType, name);
        // The binding is added whether or not a rule follows.
        _owner.PropertyMappings.Add(new PropertyBinding(property, false));

        // A null required adds no rule; true adds a Required rule and false adds a None rule.
        if (required.HasValue)
        {
            PropertyMode mode = required.Value ? PropertyMode.Required : PropertyMode.None;
            _owner.InitializePropertyConfigs.Add(new PropertyRule(property, mode));
        }

        return this;
    }

    public IRuleOptions WithName(string name, bool? required = null)
    {
        PropertyAccessor property = new PropertyAccessor(_owner.Relationship, _target.Relationship, name);
        _owner.PropertyMappings.Add(new PropertyBinding(property, false));

        if (required.HasValue)
        {
            PropertyMode mode = required.Value ? PropertyMode.Required : PropertyMode.None;
            _owner.InitializePropertyConfigs.Add(new PropertyRule(property, mode));
        }

        return this;
    }
}
