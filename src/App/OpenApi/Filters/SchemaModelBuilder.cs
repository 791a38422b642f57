/*
 * Turns OpenAPI composition schemas (oneOf, anyOf, allOf) and the inline schemas nested in them
 * into SchemaDefinition models, handing each to options.AddWithSource together with its source
 * schema. RenameSchema is the entry point: it asks the classifier for the schema's kind and routes
 * unions to EmitUnion and object-kind compositions to EmitMergedComposition. Members and
 * properties are resolved through ResolveMemberReference and ResolvePropertyType, which emit
 * nested arrays, objects, dictionaries, intersections and further unions as definitions of their
 * own and return the reference or name used for them, so one call can add many definitions. Inline
 * names come from the GenerateArrayName and GenerateObjectName heuristics, and generatedNameCounts
 * is the only state kept between calls.
 */
#nullable enable
using App.Bootstrap;
using App.OpenApi.Models;
using SchemaContext = App.OpenApi.Models.SchemaContext;

namespace App.OpenApi.Filters;

internal class SchemaModelBuilder : IEnumTypeExtractor
{
	/// <summary>
	/// Receives every definition built here through AddWithSource. Nested definitions reach it
	/// before the definition that refers to them.
	/// </summary>
	private readonly GenerationOptions options;

	/// <summary>
	/// Decides which branch RenameSchema takes and whether EmitObject hands off to EmitDictionary.
	/// </summary>
	private readonly ISchemaClassifier classifier;

	/// <summary>
	/// Base name to how many times UniqueName has handed it out. It lives as long as the builder,
	/// so numbering continues across RenameSchema calls.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, int> generatedNameCounts = new System.Collections.Generic.Dictionary<string, int>();

	public SchemaModelBuilder(GenerationOptions options, ISchemaClassifier classifier)
	{
		this.options = options;
		this.classifier = classifier;
	}

	/// <summary>
	/// Only the Union and Object kinds produce output; any other kind is ignored. The lists are
	/// checked in the order oneOf, anyOf, allOf and the first non-empty one wins. A Union schema
	/// with both oneOf and allOf is emitted as a OneOf union only, and an Object-kind schema with
	/// only allOf emits nothing here.
	/// </summary>
	public void RenameSchema(string name, Microsoft.OpenApi.Models.OpenApiSchema schema)
	{
		SchemaKind kind = classifier.ResolveKind(schema);
		if (kind == SchemaKind.Union)
		{
			System.Collections.Generic.IList<Microsoft.OpenApi.Models.OpenApiSchema> oneOf = schema.OneOf;
			if (oneOf != null && oneOf.Count > 0)
			{
				EmitUnion(name, schema, schema.OneOf, UnionKind.OneOf);
				return;
			}
			System.Collections.Generic.IList<Microsoft.OpenApi.Models.OpenApiSchema> anyOf = schema.AnyOf;
			if (anyOf != null && anyOf.Count > 0)
			{
				EmitUnion(name, schema, schema.AnyOf, UnionKind.AnyOf);
				return;
			}
			System.Collections.Generic.IList<Microsoft.OpenApi.Models.OpenApiSchema> allOf = schema.AllOf;
			if (allOf != null && allOf.Count > 0)
			{
				EmitUnion(name, schema, schema.AllOf, UnionKind.AllOf);
			}
		}
		else if (kind == SchemaKind.Object)
		{
			System.Collections.Generic.IList<Microsoft.OpenApi.Models.OpenApiSchema> oneOf = schema.OneOf;
			if (oneOf != null && oneOf.Count > 0)
			{
				EmitMergedComposition(name, schema, schema.OneOf, "OneOf");
				return;
			}
			System.Collections.Generic.IList<Microsoft.OpenApi.Models.OpenApiSchema> anyOf = schema.AnyOf;
			if (anyOf != null && anyOf.Count > 0)
			{
				EmitMergedComposition(name, schema, schema.AnyOf, "AnyOf");
			}
		}
	}

	/// <summary>
	/// The parameter named oneOf holds whichever list RenameSchema picked, anyOf and allOf
	/// included.
	/// </summary>
	private void EmitUnion(string name, Microsoft.OpenApi.Models.OpenApiSchema schema, System.Collections.Generic.IList<Microsoft.OpenApi.Models.OpenApiSchema> oneOf, UnionKind unionType)
	{
		if (oneOf == null || oneOf.Count == 0)
		{
			return;
		}
		// Placeholder branches are filtered only for oneOf and anyOf without a discriminator.
		// allOf members and discriminated unions keep every member.
		if ((unionType == UnionKind.OneOf || unionType == UnionKind.AnyOf) && schema.Discriminator == null)
		{
			System.Collections.Generic.List<Microsoft.OpenApi.Models.OpenApiSchema> list = new System.Collections.Generic.List<Microsoft.OpenApi.Models.OpenApiSchema>();
			bool droppedNullable = false;
			foreach (Microsoft.OpenApi.Models.OpenApiSchema item in oneOf)
			{
				// A member is dropped if it is an empty nullable object, an empty nullable untyped
				// schema, or an empty non-nullable object in a list of two or more. Empty here
				// means no properties, additionalProperties, compositions or reference.
				bool flag = false;
				if (item.Nullable && item.Type == "object" && (item.Properties == null || item.Properties.Count == 0) && item.AdditionalProperties == null && item.OneOf == null && item.AnyOf == null && item.AllOf == null && item.Reference == null)
				{
					flag = true;
				}
				if (item.Nullable && item.Type == null && (item.Properties == null || item.Properties.Count == 0) && item.AdditionalProperties == null && item.OneOf == null && item.AnyOf == null && item.AllOf == null && item.Reference == null)
				{
					flag = true;
				}
				if (!item.Nullable && item.Type == "object" && (item.Properties == null || item.Properties.Count == 0) && item.AdditionalProperties == null && item.OneOf == null && item.AnyOf == null && item.AllOf == null && item.Reference == null && oneOf.Count > 1)
				{
					flag = true;
				}
				if (!flag)
				{
					list.Add(item);
				}
				else if (item.Nullable)
				{
					droppedNullable = true;
				}
			}
			// The filtered list is used only when something was dropped and something survived. If
			// every member was dropped, for example oneOf [{nullable: true}], the original list is
			// kept.
			if (list.Count < oneOf.Count && list.Count > 0)
			{
				// A single surviving reference collapses the union into a plain reference, and the
				// nullability of the wrapper, the member or a dropped null branch carries over to it. Example: oneOf
				// [$ref Pet, {nullable object}] registers as a nullable reference to Pet.
				if (list.Count == 1 && schema.Discriminator == null)
				{
					Microsoft.OpenApi.Models.OpenApiSchema openApiSchema = list[0];
					if (openApiSchema.Reference != null)
					{
						// ReferenceV3 is used when set; otherwise the path is rebuilt from the Id.
						string text = openApiSchema.Reference.ReferenceV3 ?? ("#/components/schemas/" + openApiSchema.Reference.Id);
						SchemaDefinition definition = new SchemaDefinition
						{
							Name = IdentifierNaming.ToTypeName(text),
							OriginalName = name,
							Kind = SchemaKind.Reference,
							Reference = new ReferenceInfo
							{
								Path = text,
								TargetName = openApiSchema.Reference.Id,
								Kind = ReferenceKind.Schema,
								Nullable = schema.Nullable || openApiSchema.Nullable || droppedNullable
							}
						};
						options.AddWithSource(name, definition, schema);
						return;
					}
				}
				// From here on only the surviving members are resolved.
				oneOf = list;
			}
		}
		System.Collections.Generic.List<CompositeMemberInfo> list2 = new System.Collections.Generic.List<CompositeMemberInfo>();
		// The index feeds allOf member naming in ResolveMemberReference. It advances for every
		// member, including ones skipped below.
		int num = 0;
		foreach (Microsoft.OpenApi.Models.OpenApiSchema item2 in oneOf)
		{
			string text2 = ResolveMemberReference(item2, name, num++);
			// Members that resolve to an empty string are left out of Members and References.
			if (string.IsNullOrEmpty(text2))
			{
				continue;
			}
			string text3 = text2;
			// Component paths keep only the name after the prefix, primitives keep their raw type
			// name, and anything else, such as generated names or "object", goes through
			// ToTypeName.
			if (text2.StartsWith("#/components/schemas/"))
			{
				text3 = IdentifierNaming.ToTypeName(text2.Substring("#/components/schemas/".Length));
			}
			else if (!IsPrimitiveType(text2))
			{
				text3 = IdentifierNaming.ToTypeName(text2);
			}
			list2.Add(new CompositeMemberInfo
			{
				Reference = text2,
				TypeName = text3,
				Definition = null
			});
		}
		System.Collections.Generic.List<string> list4 = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(list2, (CompositeMemberInfo o) => o.Reference));
		// A oneOf or anyOf that ends with a single member that is a "#/" reference or a primitive
		// becomes a Primitive definition whose Type is that reference string. Example: oneOf
		// [{type: string}, {type: object, nullable: true}] drops the nullable object, leaving the
		// member "string". Nullable then comes from the wrapper schema only.
		if (list4.Count == 1 && (unionType == UnionKind.OneOf || unionType == UnionKind.AnyOf))
		{
			string text4 = list4[0];
			if (text4 != null && (text4.StartsWith("#/") || IsPrimitiveType(text4)))
			{
				PrimitiveSchema primitive = new PrimitiveSchema
				{
					Type = text4,
					Nullable = schema.Nullable,
					Description = schema.Description
				};
				SchemaDefinition primitiveDefinition = new SchemaDefinition
				{
					Name = IdentifierNaming.ToTypeName(name),
					OriginalName = name,
					Kind = SchemaKind.Primitive,
					Primitive = primitive
				};
				options.AddWithSource(name, primitiveDefinition, schema);
				return;
			}
		}
		// Null references are filtered out. Default is converted to text, and the discriminator is
		// copied as a new object.
		CompositionSchema composition = new CompositionSchema
		{
			Members = list2,
			References = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(list4, (string r) => r != null), (string r) => r)),
			InlineDefinitions = new System.Collections.Generic.List<SchemaDefinition>(),
			Kind = unionType,
			Nullable = schema.Nullable,
			Description = schema.Description,
			Default = ConvertDefault(schema.Default)?.ToString(),
			Discriminator = BuildDiscriminator(schema)
		};
		string text5 = IdentifierNaming.ToTypeName(name);
		SchemaDefinition unionDefinition = new SchemaDefinition
		{
			Name = text5,
			OriginalName = name,
			Kind = SchemaKind.Union,
			Composition = composition
		};
		options.AddWithSource(name, unionDefinition, schema);
	}

	/// <summary>
	/// Returns the string a composition uses to point at one member, checked in this order:
	/// component reference, primitive type, empty object, array, object, nested oneOf or anyOf,
	/// allOf, and finally "object". The array, object, union and allOf cases also emit a definition
	/// for the member.
	/// </summary>
	private string ResolveMemberReference(Microsoft.OpenApi.Models.OpenApiSchema schema, string? parentName = null, int index = 0)
	{
		Microsoft.OpenApi.Models.OpenApiReference reference = schema.Reference;
		if (reference != null)
		{
			string id = reference.Id;
			if (!string.IsNullOrEmpty(id))
			{
				return "#/components/schemas/" + id;
			}
		}
		if (!string.IsNullOrEmpty(schema.Type) && IsPrimitiveType(schema.Type))
		{
			return schema.Type;
		}
		if (schema.Type == "object" && (schema.Properties == null || schema.Properties.Count == 0) && schema.AdditionalProperties == null)
		{
			return "object";
		}
		// Array names start from the parent's entity name plus "Option". With a PascalCase parent
		// of "PetResponse", ExtractEntityName gives "Pet", and string items give
		// "PetOptionStringArray".
		if (schema.Type == "array" && schema.Items != null)
		{
			string pascalCase = ((!string.IsNullOrEmpty(parentName)) ? IdentifierNaming.ToTypeName(parentName) : "");
			string text = ExtractEntityName(pascalCase);
			string text2 = (string.IsNullOrEmpty(text) ? "ArrayOption" : (text + "Option"));
			string text3 = GenerateArrayName(schema, text2);
			EmitArray(text3, schema);
			return text3;
		}
		// Objects with properties are named from the entity name, or from "Option" when none is
		// found, through GenerateObjectName.
		if (schema.Type == "object" || (schema.Properties?.Count > 0))
		{
			string pascalCase2 = ((!string.IsNullOrEmpty(parentName)) ? IdentifierNaming.ToTypeName(parentName) : "");
			string text4 = ExtractEntityName(pascalCase2);
			string fallbackName = (string.IsNullOrEmpty(text4) ? "Option" : text4);
			string structName = GenerateObjectName(schema, fallbackName);
			EmitObject(structName, schema);
			return structName;
		}
		// Nested oneOf or anyOf members get a GUID-based name and recurse through RenameSchema, so
		// these names differ on every run.
		if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0)
		{
			string text5 = $"NestedUnion_{System.Guid.NewGuid():N}";
			RenameSchema(text5, schema);
			return text5;
		}
		// allOf members become intersections named after the parent, with any component prefix
		// stripped. With a parent whose type name is Pet, index 0 gives "PetOneOf" and index 2
		// gives "PetOneOf2". The full "#/components/schemas/..." path is both the emitted name and
		// the returned reference.
		if (schema.AllOf?.Count > 0)
		{
			string? text6 = parentName;
			if (!string.IsNullOrEmpty(parentName) && parentName!.StartsWith("#/components/schemas/"))
			{
				text6 = parentName.Substring("#/components/schemas/".Length);
			}
			string pascalCase3 = (string.IsNullOrEmpty(text6) ? "Intersection" : IdentifierNaming.ToTypeName(text6));
			string className = ((index > 0) ? $"{pascalCase3}OneOf{index}" : (pascalCase3 + "OneOf"));
			string structRef = "#/components/schemas/" + className;
			EmitIntersection(structRef, schema);
			return structRef;
		}
		return "object";
	}

	/// <summary>
	/// Exact, case-sensitive match on the four JSON scalar types plus "null".
	/// </summary>
	private bool IsPrimitiveType(string typeName)
	{
		if (!(typeName == "string") && !(typeName == "number") && !(typeName == "integer") && !(typeName == "boolean"))
		{
			return typeName == "null";
		}
		return true;
	}

	/// <summary>
	/// Flattens all members into the properties of a single object. References become
	/// "ref_&lt;Id&gt;" entries, inline properties keep their own names, and typed members without
	/// properties become "value_&lt;type&gt;" entries. Example: anyOf [$ref Cat, {type: string}]
	/// yields the properties ref_Cat and value_string.
	/// </summary>
	private void EmitMergedComposition(string name, Microsoft.OpenApi.Models.OpenApiSchema schema, System.Collections.Generic.IList<Microsoft.OpenApi.Models.OpenApiSchema> schemas, string context)
	{
		if (schemas == null || schemas.Count == 0)
		{
			return;
		}
		System.Collections.Generic.Dictionary<string, PropertyDefinition> dictionary = new System.Collections.Generic.Dictionary<string, PropertyDefinition>();
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		bool nullable = schema.Nullable;
		foreach (Microsoft.OpenApi.Models.OpenApiSchema item in schemas)
		{
			if (item.Reference != null)
			{
				string id = item.Reference.Id;
				string text = "#/components/schemas/" + id;
				// A reference with an empty Id adds nothing, but still skips the property and type
				// checks below.
				if (!string.IsNullOrEmpty(id))
				{
					dictionary["ref_" + id] = new PropertyDefinition
					{
						Type = text,
						IsRequired = false,
						Nullable = item.Nullable,
						Description = "Reference to " + id + " from " + context + " composition"
					};
				}
				continue;
			}
			if (item.Properties?.Count > 0)
			{
				foreach (System.Collections.Generic.KeyValuePair<string, Microsoft.OpenApi.Models.OpenApiSchema> property in item.Properties)
				{
					PropertyDefinition definition = new PropertyDefinition
					{
						Type = ResolvePropertyType(property.Value),
						IsRequired = item.Required?.Contains(property.Key) ?? false,
						Nullable = property.Value.Nullable,
						Description = property.Value.Description,
						Format = property.Value.Format,
						Default = ConvertDefault(property.Value.Default)?.ToString()
					};
					// The first member to define a property name keeps it; later definitions of
					// the same name are ignored.
					if (!dictionary.ContainsKey(property.Key))
					{
						dictionary[property.Key] = definition;
					}
					// A name is required if any member requires it, even when the kept definition
					// came from a member that did not.
					if (definition.IsRequired && !list.Contains(property.Key))
					{
						list.Add(property.Key);
					}
				}
				continue;
			}
			if (!string.IsNullOrEmpty(item.Type))
			{
				string text2 = item.Type;
				dictionary["value_" + text2] = new PropertyDefinition
				{
					Type = text2,
					IsRequired = false,
					Nullable = item.Nullable,
					Description = "Primitive " + text2 + " from " + context + " composition"
				};
			}
		}
		// Nullability, default and the additional-property settings come from the wrapper schema,
		// not from the members.
		ObjectSchema objectSchema = new ObjectSchema
		{
			Properties = dictionary,
			Required = list,
			Nullable = nullable,
			Default = ConvertDefault(schema.Default)?.ToString(),
			AdditionalPropertiesAllowed = schema.AdditionalPropertiesAllowed,
			AdditionalPropertiesType = ResolveAdditionalPropertiesType(schema.AdditionalProperties),
			MinProperties = schema.MinProperties,
			MaxProperties = schema.MaxProperties
		};
		SchemaDefinition schemaDefinition = new SchemaDefinition
		{
			Name = IdentifierNaming.ToTypeName(name),
			OriginalName = name,
			Kind = SchemaKind.Object,
			Object = objectSchema
		};
		options.AddWithSource(name, schemaDefinition, schema);
	}

	/// <summary>
	/// Maps a property schema to the type string stored in PropertyDefinition.Type, emitting a
	/// definition for inline arrays, objects and compositions. Typed arrays and objects are named
	/// through UniqueName. Example: an object property with key "limit" gets GenerateObjectName
	/// context "UnionProperty", which gives "PropertyPagination".
	/// </summary>
	private string ResolvePropertyType(Microsoft.OpenApi.Models.OpenApiSchema schema)
	{
		Microsoft.OpenApi.Models.OpenApiReference reference = schema.Reference;
		if (reference != null)
		{
			// Built from the Id alone; ReferenceV3 is not consulted here.
			return "#/components/schemas/" + reference.Id;
		}
		if (!string.IsNullOrEmpty(schema.Type))
		{
			if (schema.Type == "array" && schema.Items != null)
			{
				string propertyName = UniqueName(GenerateArrayName(schema, "UnionProperty"));
				EmitArray(propertyName, schema);
				return propertyName;
			}
			if (schema.Type == "object")
			{
				string text = UniqueName(GenerateObjectName(schema, "UnionProperty"));
				EmitObject(text, schema);
				return text;
			}
			// Every other declared type, primitives included, is returned unchanged.
			return schema.Type;
		}
		// Untyped schemas with properties take the context "PropertyObject". Properties {a, b}
		// give "PropertyObjectAB", with no UniqueName numbering.
		if (schema.Properties?.Count > 0)
		{
			string text2 = GenerateObjectName(schema, "PropertyObject");
			EmitObject(text2, schema);
			return text2;
		}
		if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0)
		{
			// An allOf holding only one reference collapses to that reference instead of creating
			// a union.
			if (schema.AllOf?.Count == 1 && schema.AllOf[0].Reference != null)
			{
				return schema.AllOf[0].Reference.ReferenceV3 ?? "#/components/schemas/" + schema.AllOf[0].Reference.Id;
			}
			// The list is picked in the order oneOf, anyOf, allOf, and each member is resolved
			// recursively, so one property can emit several nested definitions before this union.
			System.Collections.Generic.IList<Microsoft.OpenApi.Models.OpenApiSchema> schemas = schema.OneOf?.Count > 0 ? schema.OneOf : (schema.AnyOf?.Count > 0 ? schema.AnyOf : schema.AllOf);
			string text3 = $"InlineUnion_{System.Guid.NewGuid():N}";
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			foreach (Microsoft.OpenApi.Models.OpenApiSchema item in schemas)
			{
				list.Add(ResolvePropertyType(item));
			}
			UnionKind unionType2 = schema.OneOf?.Count > 0 ? UnionKind.OneOf : (schema.AnyOf?.Count > 0 ? UnionKind.AnyOf : UnionKind.AllOf);
			CompositionSchema composition = new CompositionSchema
			{
				References = list,
				Members = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(list, (string o) => new CompositeMemberInfo
				{
					TypeName = o,
					Reference = o,
					Definition = null
				})),
				InlineDefinitions = new System.Collections.Generic.List<SchemaDefinition>(),
				Kind = unionType2,
				Nullable = schema.Nullable
			};
			SchemaDefinition parent = new SchemaDefinition
			{
				Name = text3,
				OriginalName = text3,
				Kind = SchemaKind.Union,
				Composition = composition
			};
			options.AddWithSource(text3, parent, schema);
			return text3;
		}
		return "object";
	}

	/// <summary>
	/// Returns null when no additionalProperties schema is given. Otherwise it resolves like a
	/// property, which may emit definitions.
	/// </summary>
	private string? ResolveAdditionalPropertiesType(Microsoft.OpenApi.Models.OpenApiSchema? schema)
	{
		if (schema == null)
		{
			return null;
		}
		return ResolvePropertyType(schema);
	}

	/// <summary>
	/// Example: items of type "integer" with context "UnionProperty" give
	/// "UnionPropertyIntegerArray"; items without type or reference give "...AnyArray".
	/// </summary>
	/// <summary>
	/// A generated name met again gets the next number, e.g. "UnionPropertyStringArray_1", so two
	/// different inline schemas never register under one name.
	/// </summary>
	private string UniqueName(string name)
	{
		// A missing name leaves count at 0. Only the base name is counted, so a returned "X_1" is
		// never recorded as a name itself.
		generatedNameCounts.TryGetValue(name, out int count);
		generatedNameCounts[name] = count + 1;
		return count == 0 ? name : name + "_" + count;
	}

	/// <summary>
	/// An empty context becomes "Inline". A declared item type takes precedence over an item
	/// reference, and a reference Id is used verbatim.
	/// </summary>
	private string GenerateArrayName(Microsoft.OpenApi.Models.OpenApiSchema schema, string? context = null)
	{
		if (string.IsNullOrEmpty(context))
		{
			context = "Inline";
		}
		string text = "Any";
		if (schema.Items != null)
		{
			if (!string.IsNullOrEmpty(schema.Items.Type))
			{
				text = char.ToUpper(schema.Items.Type[0]) + schema.Items.Type.Substring(1);
			}
			else if (schema.Items.Reference != null && !string.IsNullOrEmpty(schema.Items.Reference.Id))
			{
				text = schema.Items.Reference.Id;
			}
		}
		return context + text + "Array";
	}

	/// <summary>
	/// Name heuristics are tried in order and the first match wins. An empty context becomes
	/// "InlineObject". Property order follows the order of schema.Properties.
	/// </summary>
	private string GenerateObjectName(Microsoft.OpenApi.Models.OpenApiSchema schema, string? context = null)
	{
		if (string.IsNullOrEmpty(context))
		{
			context = "InlineObject";
		}
		if (schema.Properties?.Count > 0)
		{
			System.Collections.Generic.List<string> props = System.Linq.Enumerable.ToList(schema.Properties.Keys);
			// A lower bound together with an upper bound wins over the Comparison rule. {gte, lt}
			// gives "...DateRange".
			if (System.Linq.Enumerable.Any(props, (string p) => p == "gt" || p == "gte") && System.Linq.Enumerable.Any(props, (string p) => p == "lt" || p == "lte"))
			{
				return ExtractBaseName(context) + "DateRange";
			}
			// Only comparison keys are present, for example {eq} alone.
			if (System.Linq.Enumerable.All(props, (string p) => System.Linq.Enumerable.Contains(new string[6] { "gt", "gte", "lt", "lte", "eq", "ne" }, p)))
			{
				return ExtractBaseName(context) + "Comparison";
			}
			// Case-sensitive substring test, so "searchTerm" matches but "Search" does not.
			if (System.Linq.Enumerable.Any(props, (string p) => p.Contains("filter") || p.Contains("query") || p.Contains("search")))
			{
				return ExtractBaseName(context) + "Filter";
			}
			if (System.Linq.Enumerable.Any(props, (string p) => p == "limit" || p == "offset" || p == "page" || p == "cursor"))
			{
				return ExtractBaseName(context) + "Pagination";
			}
			// With three or fewer properties, the first two that are not id, name, value or type
			// (case-insensitive) are joined. {id, status, kind} with context "Pet" gives
			// "PetStatusKind". If all are excluded, as with {id, name}, it falls through to the
			// two-name rule below and gives "PetIdName".
			if (props.Count <= 3)
			{
				System.Collections.Generic.IEnumerable<string> source = System.Linq.Enumerable.Select(System.Linq.Enumerable.Take(System.Linq.Enumerable.Where(props, (string p) => !System.Linq.Enumerable.Contains(new string[4] { "id", "name", "value", "type" }, p.ToLower())), 2), (string p) => ToPascalCase(p));
				if (System.Linq.Enumerable.Any(source))
				{
					return ExtractBaseName(context) + string.Join("", source);
				}
			}
			// Only more than five properties reach these rules; four or five properties go
			// straight to the first-two-names rule.
			if (props.Count > 5)
			{
				if (System.Linq.Enumerable.Any(props, (string p) => p.Contains("config") || p.Contains("option") || p.Contains("setting")))
				{
					return ExtractBaseName(context) + "Config";
				}
				if (props.Contains("id") && (props.Contains("created") || props.Contains("updated")))
				{
					return ExtractBaseName(context) + "Data";
				}
				return ExtractBaseName(context) + "Properties";
			}
			System.Collections.Generic.IEnumerable<string> values = System.Linq.Enumerable.Select(System.Linq.Enumerable.Take(props, 2), (string p) => ToPascalCase(p));
			return ExtractBaseName(context) + string.Join("", values);
		}
		// With no properties, the result is "Object" unless additional properties are allowed or
		// an additionalProperties schema is present.
		if (!(schema.AdditionalPropertiesAllowed || schema.AdditionalProperties != null))
		{
			return ExtractBaseName(context) + "Object";
		}
		return ExtractBaseName(context) + "Dictionary";
	}

	/// <summary>
	/// "UnionMember..." yields an empty base and "UnionProperty..." yields "Property". Otherwise
	/// the lazy group keeps the shortest prefix before a known suffix: "PetResponse2" gives "Pet",
	/// and "OrderRequestBody" gives "Order". Names without such a suffix come back unchanged.
	/// </summary>
	private string ExtractBaseName(string? typeName)
	{
		if (string.IsNullOrEmpty(typeName))
		{
			return "";
		}
		if (typeName!.StartsWith("UnionMember"))
		{
			return "";
		}
		if (typeName.StartsWith("UnionProperty"))
		{
			return "Property";
		}
		System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(typeName, "^(\\w+?)(?:Parameter|Response|Request|Union|Member)\\d*");
		if (match.Success)
		{
			return match.Groups[1].Value;
		}
		return typeName;
	}

	private string ExtractEntityName(string? structName)
	{
		if (string.IsNullOrEmpty(structName))
		{
			return "";
		}
		// The prefix must be longer than two characters. "PetOption" gives "Pet", but "IdType" is
		// rejected here and moves on to the next pattern.
		System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(structName, "^(\\w+?)(?:Parameter|Response|Request|Body|Query|Path|Header|Option|Union|Member|Type|Model|Data|Info|Config|Settings?|Params?)\\d*");
		if (match.Success && match.Groups[1].Value.Length > 2)
		{
			return match.Groups[1].Value;
		}
		// The greedy word match takes the rest of the name after an optional verb, and a trailing
		// "s" is trimmed when more than four characters remain. "GetUsers" gives "User", and
		// "IdType" comes back whole.
		match = System.Text.RegularExpressions.Regex.Match(structName, "(?:Get|Post|Put|Delete|Patch)?(\\w{3,})");
		if (match.Success && match.Groups[1].Success)
		{
			string text = match.Groups[1].Value;
			if (text.EndsWith("s") && text.Length > 4)
			{
				return text.Substring(0, text.Length - 1);
			}
			return text;
		}
		// Reached only for names without three consecutive word characters. Trailing digits are
		// stripped unless that leaves two characters or fewer, in which case the original name is
		// returned.
		string text2 = System.Text.RegularExpressions.Regex.Replace(structName, "\\d+$", "");
		if (text2.Length <= 2)
		{
			return structName!;
		}
		return text2;
	}

	/// <summary>
	/// Names with "_" or "-" are split and each part is capitalized with the rest lowercased:
	/// "created_at" gives "CreatedAt" and "USER-ID" gives "UserId". Otherwise only the first
	/// character is raised: "createdAt" gives "CreatedAt". Null or empty input is returned as is.
	/// </summary>
	private string ToPascalCase(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return name;
		}
		if (name.Contains("_") || name.Contains("-"))
		{
			string[] separator = new string[2] { "_", "-" };
			string[] array = name.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
			return string.Join("", System.Linq.Enumerable.Select(array, (string word) => char.ToUpper(word[0]) + ((word.Length > 1) ? word.Substring(1).ToLower() : "")));
		}
		return char.ToUpper(name[0]) + ((name.Length > 1) ? name.Substring(1) : "");
	}

	/// <summary>
	/// Throws ArgumentException when items are missing. Items are resolved with no parent, so
	/// nested arrays are named from "ArrayOption" and nested objects from "Option".
	/// </summary>
	private void EmitArray(string name, Microsoft.OpenApi.Models.OpenApiSchema schema)
	{
		if (schema.Items == null)
		{
			throw new System.ArgumentException("Array schema '" + name + "' must have items defined");
		}
		string itemType = ResolveMemberReference(schema.Items, null, 0);
		ArrayConstraints constraints = new ArrayConstraints
		{
			ItemTypeName = itemType,
			Nullable = schema.Nullable,
			MinItems = schema.MinItems,
			MaxItems = schema.MaxItems,
			UniqueItems = schema.UniqueItems,
			Default = ConvertDefault(schema.Default)
		};
		string text = IdentifierNaming.ToTypeName(name);
		SchemaDefinition definition = new SchemaDefinition
		{
			Name = text,
			OriginalName = name,
			Kind = SchemaKind.Array,
			Array = constraints
		};
		options.AddWithSource(name, definition, schema);
	}

	/// <summary>
	/// Primitive values are read through their reflected Value property and turned into text. Other
	/// values such as arrays or objects use the ToString of the IOpenApiAny itself. Null stays
	/// null.
	/// </summary>
	private object? ConvertDefault(Microsoft.OpenApi.Any.IOpenApiAny? value)
	{
		if (value == null)
		{
			return null;
		}
		if (value is Microsoft.OpenApi.Any.IOpenApiPrimitive)
		{
			return value.GetType().GetProperty("Value")?.GetValue(value)?.ToString();
		}
		return value.ToString();
	}

	/// <summary>
	/// Schemas the classifier marks as Dictionary go to EmitDictionary. For all others, additional
	/// properties and each property type are resolved before this object is added, so nested
	/// definitions are added first.
	/// </summary>
	private void EmitObject(string name, Microsoft.OpenApi.Models.OpenApiSchema schema)
	{
		if (classifier.ResolveKind(schema) == SchemaKind.Dictionary)
		{
			EmitDictionary(name, schema);
			return;
		}
		ObjectSchema objectSchema = new ObjectSchema
		{
			Properties = new System.Collections.Generic.Dictionary<string, PropertyDefinition>()
		};
		System.Collections.Generic.ISet<string> required = schema.Required;
		objectSchema.Required = ((required == null) ? null : System.Linq.Enumerable.ToList(required)) ?? new System.Collections.Generic.List<string>();
		objectSchema.Nullable = schema.Nullable;
		objectSchema.AdditionalPropertiesAllowed = schema.AdditionalPropertiesAllowed;
		objectSchema.AdditionalPropertiesType = ResolveAdditionalPropertiesType(schema.AdditionalProperties);
		objectSchema.MinProperties = schema.MinProperties;
		objectSchema.MaxProperties = schema.MaxProperties;
		if (schema.Properties != null)
		{
			foreach (System.Collections.Generic.KeyValuePair<string, Microsoft.OpenApi.Models.OpenApiSchema> property in schema.Properties)
			{
				PropertyDefinition value = new PropertyDefinition
				{
					Type = ResolvePropertyType(property.Value),
					IsRequired = schema.Required?.Contains(property.Key) ?? false,
					Nullable = property.Value.Nullable,
					Description = property.Value.Description,
					Format = property.Value.Format,
					Default = ConvertDefault(property.Value.Default)?.ToString()
				};
				objectSchema.Properties[property.Key] = value;
			}
		}
		SchemaDefinition definition = new SchemaDefinition
		{
			Name = IdentifierNaming.ToTypeName(name),
			OriginalName = name,
			Kind = SchemaKind.Object,
			Object = objectSchema
		};
		options.AddWithSource(name, definition, schema);
	}

	private void EmitDictionary(string name, Microsoft.OpenApi.Models.OpenApiSchema schema)
	{
		// Keys are always typed "string". The value type comes from GetDictionaryValueType.
		SchemaContext context = new SchemaContext
		{
			KeyType = "string",
			ValueTypeName = GetDictionaryValueType(schema),
			Nullable = schema.Nullable,
			Description = schema.Description
		};
		SchemaDefinition definition = new SchemaDefinition
		{
			Name = name,
			OriginalName = name,
			Kind = SchemaKind.Dictionary,
			Dictionary = context
		};
		options.AddWithSource(name, definition, schema);
	}

	/// <summary>
	/// A reference uses ReferenceV3 when set, or the path built from its Id. An array goes through
	/// ResolvePropertyType and so emits an array definition. Any other declared type is returned as
	/// is, so {type: integer} gives "integer". Everything else, including a missing
	/// additionalProperties, gives "object".
	/// </summary>
	private string GetDictionaryValueType(Microsoft.OpenApi.Models.OpenApiSchema schema)
	{
		if (schema.AdditionalProperties != null)
		{
			Microsoft.OpenApi.Models.OpenApiSchema additionalProperties = schema.AdditionalProperties;
			if (additionalProperties.Reference != null)
			{
				return additionalProperties.Reference.ReferenceV3 ?? "#/components/schemas/" + additionalProperties.Reference.Id;
			}
			if (additionalProperties.Type == "array" && additionalProperties.Items != null)
			{
				return ResolvePropertyType(additionalProperties);
			}
			if (!string.IsNullOrEmpty(additionalProperties.Type))
			{
				return additionalProperties.Type;
			}
		}
		return "object";
	}

	/// <summary>
	/// Referenced parts become Extends entries, and inline properties are merged with the first
	/// definition of each name winning. A name is listed as required only when the part that
	/// supplied it requires it. Parts with neither a reference nor properties add nothing. Callers
	/// reach this only when AllOf is non-empty.
	/// </summary>
	private void EmitIntersection(string name, Microsoft.OpenApi.Models.OpenApiSchema schema)
	{
		System.Collections.Generic.Dictionary<string, PropertyDefinition> properties = new System.Collections.Generic.Dictionary<string, PropertyDefinition>();
		System.Collections.Generic.List<string> required = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<string> extends = new System.Collections.Generic.List<string>();
		foreach (Microsoft.OpenApi.Models.OpenApiSchema part in schema.AllOf)
		{
			if (part.Reference != null)
			{
				extends.Add("#/components/schemas/" + part.Reference.Id);
			}
			else if (part.Properties?.Count > 0)
			{
				foreach (System.Collections.Generic.KeyValuePair<string, Microsoft.OpenApi.Models.OpenApiSchema> property in part.Properties)
				{
					if (properties.ContainsKey(property.Key))
					{
						continue;
					}
					properties[property.Key] = new PropertyDefinition
					{
						Type = ResolvePropertyType(property.Value),
						IsRequired = part.Required?.Contains(property.Key) ?? false,
						Nullable = property.Value.Nullable,
						Description = property.Value.Description,
						Format = property.Value.Format,
						Default = ConvertDefault(property.Value.Default)?.ToString()
					};
					if (part.Required?.Contains(property.Key) ?? false)
					{
						required.Add(property.Key);
					}
				}
			}
		}
		ObjectSchema objectSchema = new ObjectSchema
		{
			Properties = properties,
			Required = required,
			Extends = extends,
			Nullable = schema.Nullable
		};
		SchemaDefinition definition = new SchemaDefinition
		{
			Name = IdentifierNaming.ToTypeName(name),
			OriginalName = name,
			Kind = SchemaKind.Object,
			Object = objectSchema
		};
		options.AddWithSource(name, definition, schema);
	}

	/// <summary>
	/// Returns null without a discriminator. The mapping is copied into a new dictionary, and it is
	/// empty when the source has no mapping.
	/// </summary>
	private DiscriminatorInfo? BuildDiscriminator(Microsoft.OpenApi.Models.OpenApiSchema schema)
	{
		if (schema.Discriminator == null)
		{
			return null;
		}
		DiscriminatorInfo discriminator = new DiscriminatorInfo
		{
			PropertyName = schema.Discriminator.PropertyName,
			Mapping = new System.Collections.Generic.Dictionary<string, string>()
		};
		if (schema.Discriminator.Mapping != null)
		{
			foreach (System.Collections.Generic.KeyValuePair<string, string> entry in schema.Discriminator.Mapping)
			{
				discriminator.Mapping[entry.Key] = entry.Value;
			}
		}
		return discriminator;
	}
}
