using System.Collections.Generic;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    /// <summary>
    /// Writes properties whose schema is an alias (AliasPropertyWriter).
    /// </summary>
    internal interface IAliasPropertyHandler
    {
    }

    /// <summary>
    /// Writes expandable properties, "string | Type" with its deleted variant (ExpandablePropertyWriter).
    /// </summary>
    internal interface IExpandablePropertyWriter
    {
    }

    /// <summary>
    /// Writes properties whose schema is a primitive (PrimitivePropertyConfigurator).
    /// </summary>
    internal interface PropertyConventionBase
    {
    }

    /// <summary>
    /// Writes properties whose schema is a union (UnionTypeWriter).
    /// </summary>
    internal interface IUnionWriter
    {
    }

    /// <summary>
    /// Writes dictionary-typed properties (DictionaryPropertyEmitter).
    /// </summary>
    internal interface IPropertyEmitter
    {
    }
}
