/*
 * Abstract base that keeps its constructor's two lists and owner name in read-only fields, sharing
 * the passed list instances with subclasses.
 */
using System;
using System.Collections.Generic;
using App.Extensions;
using Builders;

namespace App.PropertyTracking;

internal abstract class ISchemaRoot(List<ItemResolution> properties, List<CodeItem> relations, String ownerName)
    : IDefinitionBase
{
    public readonly List<ItemResolution> Models = properties;
    public readonly List<CodeItem> Paths = relations;
    protected readonly String RootPath = ownerName;
}
