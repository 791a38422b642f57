using System;
using System.Collections.Generic;

namespace Builders;

/// <summary>
/// The registration side of an entry, as the document builders (RegistrationBuilder) write it.
/// The name goes to the column name (the type name that the naming rules later overwrite), the enum
/// flag to IsStored (read by the enum writer), the namespace to SchemaName and the source of a
/// derived model to BaseType. The name prefix is left alone: it is an explicit alias, and setting
/// it would turn the file name rules off.
/// </summary>
internal partial class ItemResolution
{
    private bool isEnumerable;
    private bool isMap;
    private bool isNullable;
    private bool isFullTypeName;
    private readonly List<Type> typeArguments = new List<Type>();
    private readonly List<Type> clrUnderlyingTypes = new List<Type>();
    private readonly List<Type> clrTypes = new List<Type>();

    /// <summary>Models derived from or nested in this one.</summary>
    public readonly List<ItemResolution> NestedModels = new List<ItemResolution>();

    public void ModelNamespace(string value) => SetSchemaName(value);

    public void Name(string value) => SetColumnName(value);

    public void FullTypeName(bool value) => isFullTypeName = value;

    public void IsEnumerable(bool value) => isEnumerable = value;

    public bool GetIsEnumerable() => isEnumerable;

    public void IsMap(bool value) => isMap = value;

    public void IsNullable(bool value) => isNullable = value;

    public bool GetIsNullable() => isNullable;

    public void IsEnum(bool value) => SetIsStored(value);

    public void SourceType(Type value) => SetBaseType(value);

    public string FullUnderlyingTypeName() => GetNameSuffix();

    public void FullUnderlyingTypeName(string value) => SetNameSuffix(value);

    public List<Type> TypeArguments() => typeArguments;

    public List<Type> ClrUnderlyingTypes() => clrUnderlyingTypes;

    public List<Type> ClrTypes() => clrTypes;
}
