/*
 * Finds or builds the descriptor for a type, applying matching dynamic templates and then the
 * registrar's configuration. Model resolutions from the schema roots are copied into a list once,
 * at construction. Lookups search that list, and newly built resolutions are given it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;
using Builders;

namespace App.PropertyTracking;

internal class TypeNodeResolver : ITypeDescriptorProvider {
    private readonly ContextRegistration _contextRegistration;
    private readonly List<ItemResolution> _resolutions;
    private readonly IEntityConvention _entityConvention;
    private readonly ITypeConfigurationRegistrar _resolutionDecorator;
    
    public TypeNodeResolver(ContextRegistration contextRegistration, IEntityConvention entityConvention, ITypeConfigurationRegistrar resolutionDecorator) {
        _contextRegistration = contextRegistration;
        _entityConvention = entityConvention;
        _resolutionDecorator = resolutionDecorator;
        _resolutions = contextRegistration.GetSchemaRoots()
            .SelectMany(x => x.Models).ToList();
    }
    
    public ItemResolution? ResolveNode(Type type) {
        // Templates are filtered against the underlying type of an item sink, but conventions and
        // configuration still receive the sink itself. A null TypeFilter matches every type.
        var switchedType = type is ItemSink namedType ? namedType.UnderlyingType : type;

        var typeConventions = _contextRegistration.DynamicTemplates
            .Where(x => x.TypeFilter?.Invoke(switchedType) ?? true)
            .ToList();

        // An item sink already carries its resolution, so conventions and configuration are
        // applied to it even when no template matched.
        if (type is ItemSink itemSink) {
            var existingResolution = itemSink.Resolution;
            _entityConvention.ApplyConventions(type, existingResolution, typeConventions);
            _resolutionDecorator.Configure(type, existingResolution);

            return existingResolution;
        }

        var resolution = _resolutions.FirstOrDefault(x => x.Relationship == type || x.Relationship?.UnderlyingType == type);

        // A new resolution is built only when some template matched. A type with no stored model
        // and no matching template yields null.
        if (typeConventions.Any()) {
            if (resolution == null) {
                var newItemSink = new ItemSink(type);
                resolution = new ItemResolution(_resolutions, newItemSink);
            }
            _entityConvention.ApplyConventions(type, resolution, typeConventions);
        }
        
        if (resolution != null) {
            _resolutionDecorator.Configure(type, resolution);
        }

        return resolution;
    }
}
