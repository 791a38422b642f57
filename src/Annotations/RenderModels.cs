/*
 * Declares plain mutable data holders that have no behaviour of their own. They describe
 * properties, constants, constructors, parameters, enums and import requests, so other code can
 * fill them in and read them back while rendering output. Most list-valued members have no
 * initializer and stay null until assigned.
 */
namespace Annotations;

#nullable enable

using System;
using System.Collections.Generic;

class PropertyDefinition {
	public string PropertyName { get; set; }
	
	public string TypeName { get; set; }
	
	public bool IsOptional { get; set; }
	
	public bool IsOverride { get; set; }
	
	public bool IsInterface { get; set; }
	
	public bool HasInitializer { get; set; }
	
	public InitializerKind InitializerKind { get; set; }
	
	public object? InitializerValue { get; set; }
	
	public bool IsNullableKnownType { get; set; }
	
	public bool IsRelationship { get; set; }
	
	/// <summary>
	/// It is explicitly initialised to default, so it starts false like the other flags; it is
	/// stored separately from IsNullableKnownType and IsOptional.
	/// </summary>
	public bool IsNullable { get; set; } = default;
	
	public string? Comment { get; set; }
	
	/// <summary>
	/// There is no default delegate, so this is null until assigned, and any code that invokes it
	/// must set it first.
	/// </summary>
	public Func<Type, string> TypeNameFormatter { get; set; }
	
	public Type? PropertyType { get; set; }
	
	public Type? OwnerType { get; set; }
	
	public GroupDefinition? Group { get; set; }
	
	public List<string>? Decorators { get; set; }
	
	public List<ItemInfo>? TemplateItems { get; set; }
}

class TypeParameterList {
	public List<string> Names { get; set; }
	
	public Dictionary<string, string> Constraints { get; set; }
}

class ConstantMember {
	public string Name { get; set; }
	
	public object Value { get; set; }
	
	public bool IsExported { get; set; }
	
	public int Order { get; set; }
	
	public bool IsReadonly { get; set; }

	/// <summary>
	/// Nothing in these classes computes this flag; whoever builds a sequence of constants has to
	/// mark the final one.
	/// </summary>
	public bool IsLast { get; set; }

	public bool IsStringEnum { get; set; }
}

class SuperArgument {
	public string Name { get; set; }
	
	public System.Type Type { get; set; }
}

class ConstructorContext {
	public string Name { get; set; }
	
	public List<ParameterDescriptor> Parameters { get; set; }
	
	public string Body { get; set; }
	
	public ItemContainer? Container { get; set; }
	
	public List<DocLine> DocLines { get; set; }
	
	public int Indent { get; set; }
}

class ParameterDescriptor {
	public string Name { get; set; }
	
	public string TypeName { get; set; }
	
	public string DefaultValue { get; set; }
	
	public bool IsOptional { get; set; }
	
	public bool IsReadonly { get; set; }
	
	/// <summary>
	/// Both modifier members start empty rather than null, so they can be read without a null check
	/// unless null is assigned later.
	/// </summary>
	public string[] Modifiers { get; set; } = Array.Empty<string>();

	public string Modifier { get; set; } = string.Empty;

	public bool IsNullable { get; set; }
}

class DocLine {
	public string Text { get; set; }
}

class ImportSpecifier {
	public string Name { get; set; }
	
	public string? Alias { get; set; }
}

class RenderRequest {
	/// <summary>
	/// Unlike the other list members here, this starts as an empty list, so lines can be appended
	/// straight away.
	/// </summary>
	public List<string> Lines { get; set; } = new List<string>();
	
	public string Name { get; set; }
	
	public string Source { get; set; }
	
	public bool IsDefault { get; set; }
	
	public bool IsTypeOnly { get; set; }
	
	/// <summary>
	/// Because this is nullable, null and an empty list are separate states for whoever reads it.
	/// </summary>
	public List<ImportSpecifier>? Imports { get; set; }
}

class EnumDefinition {
	public System.Type EnumType { get; set; }
	
	public List<EnumEntry> Entries { get; set; }
	
	public int Indentation { get; set; }
	
	public bool IsStringEnum { get; set; }
	
	/// <summary>
	/// Defaults to an empty string rather than null, so it can be read without a null check
	/// unless null is assigned later.
	/// </summary>
	public string TypeName { get; set; } = string.Empty;
}

class EnumEntry {
	public string Name { get; set; }
	
	public object Value { get; set; }
	
	/// <summary>
	/// Like ConstantMember.IsLast, this is only stored here, and the code filling Entries must set
	/// it.
	/// </summary>
	public bool IsLast { get; set; }
}
