namespace Annotations;

#nullable enable

using System;
using System.Collections.Generic;

class PropertyDefinition {
	public string Name { get; set; }
	
	public string TypeName { get; set; }
	
	public bool IsOptional { get; set; }
	
	public bool IsReadonly { get; set; }
	
	public bool IsStatic { get; set; }
	
	public bool IsPrivate { get; set; }
	
	public InitializerKind InitializerKind { get; set; }
	
	public object Initializer { get; set; }
	
	public bool IsAbstract { get; set; }
	
	public bool IsProtected { get; set; }
	
	/// <summary>
	/// A bool's default is false, so a property counts as not nullable until this is set.
	/// </summary>
	public bool IsNullable { get; set; } = default;
	
	public string? Comment { get; set; }
	
	public Func<Type, string> TypeFormatter { get; set; }
	
	public Type Type { get; set; }
	
	public Type? ElementType { get; set; }
	
	public GroupDefinition? Group { get; set; }
	
	public List<string>? Decorators { get; set; }
	
	public List<ItemInfo>? Items { get; set; }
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
	/// Starts as an empty array, so a descriptor built without modifiers can be enumerated without
	/// a null check.
	/// </summary>
	public string[] Modifiers { get; set; } = Array.Empty<string>();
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
	/// Starts as an empty list, so lines can be added to a new request without creating the list
	/// first.
	/// </summary>
	public List<string> Lines { get; set; } = new List<string>();
	
	public string Name { get; set; }
	
	public string Source { get; set; }
	
	public bool IsDefault { get; set; }
	
	public bool IsTypeOnly { get; set; }
	
	public List<ImportSpecifier>? Imports { get; set; }
}

class EnumDefinition {
	public System.Type Type { get; set; }
	
	public List<EnumEntry> Entries { get; set; }
	
	public int Indent { get; set; }
	
	public bool IsConst { get; set; }
	
	/// <summary>
	/// Defaults to an empty string rather than null, unlike the nullable comment on
	/// PropertyDefinition, so it can be read without a null check unless null is assigned later.
	/// </summary>
	public string Comment { get; set; } = string.Empty;
}

class EnumEntry {
	public string Name { get; set; }
	
	public object Value { get; set; }
	
	public bool HasValue { get; set; }
}
