/*
 * Turns OpenAPI schemas into SchemaDefinition entries in a shared registry so that later stages
 * can emit script types. BuildProperties walks a schema's properties and asks ResolvePropertyType
 * for each type name. That method returns a reference string, a plain type name, the markers
 * "dictionary" or "object", or the name of a nested array, object or union type that it registers
 * first. The union, array and object helpers call back into ResolvePropertyType, directly or
 * through BuildProperties, so resolution recurses over nested inline schemas. The registry is the
 * only shared state: most helpers probe it with Get, treat KeyNotFoundException as absence and add
 * with AddWithSource, so in those paths an existing name is reused rather than rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;

namespace App.Codegen
{
    abstract class SchemaTypeMapperBase : ISchemaTypeMapper
    {
        /// <summary>
        /// Registry of generated definitions keyed by script name; a KeyNotFoundException from Get
        /// is read throughout as "not registered yet".
        /// </summary>
        protected readonly GenerationOptions TypeRegistry;
        /// <summary>
        /// Consulted only for allOf schemas, to decide whether they resolve as a union.
        /// </summary>
        protected readonly ISchemaClassifier TypeKindDetermination;
        /// <summary>
        /// Supplies PascalCase conversion and builds reference strings from a reference type and id
        /// when ReferenceV3 is null.
        /// </summary>
        protected readonly SchemaHelper SchemaUtility;

        public abstract int MaxDepth { get; }

        public abstract bool ShouldEmitSchema(
            string schemaName,
            Microsoft.OpenApi.Models.OpenApiSchema schema);

        public abstract void GenerateSchema(
            string schemaName,
            Microsoft.OpenApi.Models.OpenApiSchema schema);

        /// <summary>
        /// All three collaborators are required; a null one fails at construction with
        /// ArgumentNullException instead of later, in the middle of generation.
        /// </summary>
        protected SchemaTypeMapperBase(
        GenerationOptions typeRegistry,
        ISchemaClassifier typeKindDetermination,
        SchemaHelper schemaUtility)
        {
            TypeRegistry = typeRegistry ?? throw new ArgumentNullException(nameof(typeRegistry));
            TypeKindDetermination = typeKindDetermination ?? throw new ArgumentNullException(nameof(typeKindDetermination));
            SchemaUtility = schemaUtility ?? throw new ArgumentNullException(nameof(schemaUtility));
        }

        /// <summary>
        /// Chooses the source of the type name. A key under #/components/schemas/, webhook keys
        /// included, is converted as it stands. Otherwise a non-empty Title is converted as if it
        /// were a component name, and the raw key is converted when there is no title. For example,
        /// key "Widget" with title "Gadget" converts "#/components/schemas/Gadget".
        /// </summary>
        protected string BuildSchemaRef(
            string schemaKey,
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            if (schemaKey.StartsWith("#/components/schemas/webhooks_"))
            {
                return IdentifierNaming.ToTypeName(schemaKey);
            }
            if (schemaKey.StartsWith("#/components/schemas/"))
            {
                return IdentifierNaming.ToTypeName(schemaKey);
            }
            if (string.IsNullOrEmpty(schema.Title))
            {
                return IdentifierNaming.ToTypeName(schemaKey);
            }
            return IdentifierNaming.ToTypeName("#/components/schemas/" + schema.Title);
        }

        /// <summary>
        /// Builds one PropertyDefinition per named property, keyed by property name. A null
        /// Properties map yields an empty dictionary, and blank names or null property schemas are
        /// skipped. Each definition copies the validation facets and then takes one of two shapes:
        /// inline arrays get IsArray and an element type, and everything else gets a TypeName from
        /// ResolvePropertyType. A final pass marks dictionaries. parentTypeName goes into the names
        /// of nested types registered on the way, and expandableFields only sets IsExpandable.
        /// </summary>
        protected Dictionary<string, PropertyDefinition> BuildProperties(
            Microsoft.OpenApi.Models.OpenApiSchema schema,
            string parentTypeName = null,
            HashSet<string> expandableFields = null)
        {
            Dictionary<string, PropertyDefinition> properties = new Dictionary<string, PropertyDefinition>();
            if (schema.Properties == null)
            {
                return properties;
            }
            foreach (var property in schema.Properties)
            {
                string propertyName = property.Key;
                Microsoft.OpenApi.Models.OpenApiSchema propertySchema = property.Value;
                if (!string.IsNullOrWhiteSpace(propertyName) && propertySchema != null)
                {
                    // Requiredness comes from the parent's Required list, not the property schema;
                    // with no list, every property is optional.
                    bool isRequired = schema.Required?.Contains(propertyName) ?? false;
                    bool isExpandable = expandableFields?.Contains(propertyName) ?? false;
                    PropertyDefinition definition = new PropertyDefinition
	{
		IsRequired = isRequired,
		IsNullable = propertySchema.Nullable,
		IsExpandable = isExpandable,
		DefaultValue = ToAnyValue(propertySchema.Default),
		Description = propertySchema.Description,
		Format = propertySchema.Format,
		MinLength = propertySchema.MinLength,
		MaxLength = propertySchema.MaxLength,
		Pattern = propertySchema.Pattern,
		Minimum = propertySchema.Minimum,
		Maximum = propertySchema.Maximum,
		ExclusiveMinimum = propertySchema.ExclusiveMinimum,
		ExclusiveMaximum = propertySchema.ExclusiveMaximum,
		MinItems = propertySchema.MinItems,
		MaxItems = propertySchema.MaxItems,
		Example = ToAnyObject(propertySchema.Example),
		Deprecated = propertySchema.Deprecated
	    };
                    // Only inline arrays take this branch; a $ref whose schema type is array goes
                    // through the else branch and gets IsArray set there.
                    if (propertySchema.Type == "array" && propertySchema.Reference == null)
                    {
                        definition.IsArray = true;
                        definition.TypeName = null;
                        if (propertySchema.Items != null)
                        {
                            // An array of arrays becomes a named, registered type: property "grid"
                            // on "Board" gives Board_grid_NestedArray. The definition is built
                            // before the registry check, so its inner levels are registered either
                            // way, but an entry already under this name is kept.
                            if (propertySchema.Items.Type == "array")
                            {
                                string nestedName = parentTypeName + "_" + propertyName + "_NestedArray";
                                var nestedDefinition =
                                BuildArrayDefinition(
                                nestedName,
                                propertySchema.Items);
                                try
                                {
                                    TypeRegistry.Get(nestedName);
                                }
                                catch (KeyNotFoundException)
                                {
                                    TypeRegistry.AddWithSource(nestedName, nestedDefinition, propertySchema.Items);
                                }
                                definition.ArrayElementTypeName = nestedName;
                            }
                            else
                            {
                                // ResolvePropertyType returns "object" for inline object
                                // elements instead of registering a named type.
                                string elementType = ResolvePropertyType(
                                            propertySchema.Items,
                                            propertyName + "Item",
                                            parentTypeName,
                                            true);
                                // A null or empty element type falls back to object. For a
                                // dictionary element, the additionalProperties schema is also
                                // resolved with the suffix Value, so any nested type the values
                                // need gets registered.
                                if (string.IsNullOrEmpty(elementType))
                                {
                                    definition.ArrayElementTypeName = "object";
                                }
                                else if (elementType == "dictionary"
                                    && propertySchema.Items != null
                                    && propertySchema.Items.Type == "object"
                                    && propertySchema.Items.AdditionalProperties != null)
                                {
                                    definition.ArrayElementTypeName = "dictionary";
                                    definition.DictionaryValueTypeName = ResolvePropertyType(
                                        propertySchema.Items.AdditionalProperties,
                                        propertyName + "Value",
                                        parentTypeName);
                                }
                                else
                                {
                                    definition.ArrayElementTypeName = elementType;
                                }
                            }
                        }
                        else
                        {
                            // An array property with no items schema becomes an array of object.
                            definition.ArrayElementTypeName = "object";
                        }
                        if (string.IsNullOrEmpty(definition.ArrayElementTypeName))
                        {
                            definition.ArrayElementTypeName = "object";
                        }
                    }
                    else
                    {
                        // Resolving can register nested object, array or union types as a side
                        // effect.
                        string typeName = ResolvePropertyType(
                            propertySchema,
                            propertyName,
                            parentTypeName);
                        if (propertySchema.Reference == null)
                        {
                            // An inline allOf of exactly two parts is recorded as a generic
                            // wrapper when it pairs a $ref base with an object whose items
                            // property is an array of $refs. For example, allOf [$ref Page,
                            // {properties: {items: array of $ref User}}] gives WrapperTypeName
                            // Page and GenericArguments [User]. If several parts are $refs, the
                            // last one is the base. TypeName is the resolved name in every branch.
                            if (propertySchema.AllOf?.Count == 2)
                            {
                                Microsoft.OpenApi.Models.OpenApiSchema baseSchema = null;
                                Microsoft.OpenApi.Models.OpenApiSchema itemSchema = null;
                                foreach (var part in propertySchema.AllOf)
                                {
                                    if (part.Reference != null)
                                    {
                                        baseSchema = part;
                                    }
                                    else if (part.Type == "object")
                                    {
                                        if (part.Properties?.ContainsKey("items") ?? false)
                                        {
                                            var itemsSchema = part.Properties["items"];
                                            if (itemsSchema.Type == "array")
                                            {
                                                if (itemsSchema.Items?.Reference != null)
                                                {
                                                    itemSchema = itemsSchema.Items;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (baseSchema != null && itemSchema != null)
                                {
                                    definition.IsGenericWrapper = true;
                                    definition.WrapperTypeName = baseSchema.Reference.Id;
                                    definition.GenericArguments = new List<string> { itemSchema.Reference.Id };
                                    definition.TypeName = typeName;
                                }
                                else
                                {
                                    definition.TypeName = typeName;
                                }
                            }
                            else
                            {
                                definition.TypeName = typeName;
                            }
                        }
                        else
                        {
                            definition.TypeName = typeName;
                        }
                        // An empty type name stops generation with an error naming the property
                        // and its parent, rather than emitting an untyped member.
                        if (string.IsNullOrEmpty(definition.TypeName))
                        {
                            throw new InvalidOperationException(
                            $"Property '{propertyName}' in '{parentTypeName}' has null/empty TypeName. "
                        + "Could not determine property type from schema.");
                        }
                        // Non-array properties clear any element type. A $ref whose schema type is
                        // array still counts as an array and keeps the reference as its TypeName.
                        definition.IsArray = false;
                        definition.ArrayElementTypeName = null;
                        if (propertySchema.Reference != null && propertySchema.Type == "array")
                        {
                            definition.IsArray = true;
                        }
                    }
                    // An inline object with additionalProperties and a null properties map becomes
                    // a dictionary, and its value type is resolved with the suffix Value.
                    // Otherwise, a TypeName of "dictionary" marks a dictionary too: for example,
                    // an object with additionalProperties and an empty properties map, or an allOf
                    // part that resolved that way. Its value type comes from additionalProperties,
                    // then from the first allOf member that has some, and otherwise is object.
                    if (propertySchema.Type == "object"
                        && propertySchema.AdditionalProperties != null
                        && propertySchema.Properties == null
                        && propertySchema.Reference == null)
                    {
                        definition.IsDictionary = true;
                        definition.TypeName = null;
                        definition.DictionaryValueTypeName = ResolvePropertyType(
                            propertySchema.AdditionalProperties,
                            propertyName + "Value",
                            parentTypeName);
                    }
                    else if (definition.TypeName == "dictionary")
                    {
                        definition.IsDictionary = true;
                        if (propertySchema.AdditionalProperties != null)
                        {
                            definition.DictionaryValueTypeName = ResolvePropertyType(
                                propertySchema.AdditionalProperties,
                                propertyName + "Value",
                                parentTypeName);
                        }
                        else if (propertySchema.AllOf?.Count > 0)
                        {
                            foreach (var member in propertySchema.AllOf)
                            {
                                if (member.AdditionalProperties != null)
                                {
                                    definition.DictionaryValueTypeName = ResolvePropertyType(
                                        member.AdditionalProperties,
                                        propertyName + "Value",
                                        parentTypeName);
                                    break;
                                }
                            }
                            if (string.IsNullOrEmpty(definition.DictionaryValueTypeName))
                            {
                                definition.DictionaryValueTypeName = "object";
                            }
                        }
                        else
                        {
                            definition.DictionaryValueTypeName = "object";
                        }
                    }
                    else
                    {
                        definition.IsDictionary = false;
                        definition.DictionaryValueTypeName = null;
                    }
                    // Keys come from one Properties map, so each name is written once.
                    properties[propertyName] = definition;
                }
            }
            return properties;
        }

        /// <summary>
        /// Maps a schema to the type name used in definitions. Checks go in this order: $ref,
        /// oneOf/anyOf, allOf, array, object, then the plain type, with "object" as the default.
        /// Only the first match applies, so a $ref with oneOf siblings still resolves to the
        /// reference. propertyName and parentTypeName name any type registered here, and
        /// isArrayItem stops inline object elements from becoming named types.
        /// </summary>
        protected string ResolvePropertyType(
            Microsoft.OpenApi.Models.OpenApiSchema schema,
            string propertyName = null,
            string parentTypeName = null,
            bool isArrayItem = false)
        {
            // A null schema throws ArgumentException rather than defaulting to object.
            if (schema == null)
            {
                throw new ArgumentException(
                    "Property schema cannot be null when extracting property type name");
            }
            if (schema.Reference != null)
            {
                // A reference resolves to its full reference string, using
                // SchemaUtility.BuildReference when ReferenceV3 is missing.
                return schema.Reference.ReferenceV3 ?? SchemaUtility.BuildReference(schema.Reference.Type, schema.Reference.Id);
            }
            if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0)
            {
                return ResolveUnionType(schema, propertyName, parentTypeName);
            }
            if (schema.AllOf?.Count > 0)
            {
                // An allOf with a single $ref part is treated as that reference.
                if (schema.AllOf.Count == 1 && schema.AllOf[0].Reference != null)
                {
                    return schema.AllOf[0].Reference.ReferenceV3
                    ?? SchemaUtility.BuildReference(schema.AllOf[0].Reference.Type, schema.AllOf[0].Reference.Id);
                }
                // Other allOf schemas that the classifier calls a union are named and registered
                // as unions. ResolveUnionType then takes the allOf parts as variants, because
                // oneOf and anyOf are empty on this path.
                var kind = TypeKindDetermination.ResolveKind(schema);
                if (kind == SchemaKind.Union)
                {
                    return ResolveUnionType(schema, propertyName, parentTypeName);
                }
                // Otherwise, the first part with a specific type wins, and "dictionary" or
                // "object" are kept only as a fallback. For example, parts resolving to object and
                // then #/components/schemas/Base give the reference, while parts resolving only to
                // object give object. Parts before the winner are still resolved and may register
                // types.
                string firstType = null;
                foreach (var part in schema.AllOf)
                {
                    string partType = ResolvePropertyType(part, propertyName, parentTypeName, isArrayItem);
                    if (!string.IsNullOrEmpty(partType) && firstType == null)
                    {
                        firstType = partType;
                    }
                    if (!string.IsNullOrEmpty(partType)
                        && partType != "dictionary"
                        && partType != "object")
                    {
                        return partType;
                    }
                }
                if (!string.IsNullOrEmpty(firstType))
                {
                    return firstType;
                }
                // Reached only when every part resolved to null or empty.
                throw new InvalidOperationException(
                    $"No type found for allOf property '{propertyName}' "
                    + $"in '{parentTypeName}'. "
                    + $"AllOf composition did not produce "
                    + $"a valid type.");
            }
            // An inline array becomes a registered named type keyed by parent and property. For
            // example, Order and lines give Order_lines_ArrayType, and two null names give
            // inline_array_ArrayType. An existing entry with that name is returned without being
            // rebuilt.
            if (schema.Type == "array")
            {
                string arrayName = (parentTypeName ?? "inline")
                    + "_"
                    + (propertyName ?? "array")
                    + "_ArrayType";
                try
                {
                    TypeRegistry.Get(arrayName);
                    return arrayName;
                }
                catch (KeyNotFoundException)
                {
                    var arrayDefinition = BuildArrayDefinition(
                        arrayName,
                        schema);
                    TypeRegistry.AddWithSource(arrayName, arrayDefinition, schema);
                    return arrayName;
                }
            }
            // An object with additionalProperties and no properties resolves to the marker
            // "dictionary", and the caller resolves the value type. Inline object array elements
            // resolve to "object". Other inline objects, including untyped schemas with
            // properties, are named by GenerateObjectName and registered, and an entry already
            // under that name is reused.
            if (schema.Type == "object" || schema.Properties?.Count > 0)
            {
                if (schema.AdditionalProperties != null)
                {
                    if (schema.Properties == null || schema.Properties.Count == 0)
                    {
                        return "dictionary";
                    }
                }
                if (isArrayItem)
                {
                    return "object";
                }
                string objectName = GenerateObjectName(schema, propertyName);
                RegisterObjectType(objectName, schema);
                return objectName;
            }
            // Other types pass through unchanged, such as "string" or "integer"; a schema with no
            // type at all falls back to object.
            if (!string.IsNullOrEmpty(schema.Type))
            {
                return schema.Type;
            }
            return "object";
        }

        /// <summary>
        /// Builds or reuses a named union type, taking variants from the first non-empty list among
        /// oneOf, anyOf and allOf. Two shortcuts avoid creating a union for oneOf/anyOf. One
        /// variant resolves to that variant. Two variants, one a $ref and the other an object with
        /// no properties and no additionalProperties, resolve to the reference, so {oneOf: [$ref
        /// User, {type: object}]} gives User's reference.
        /// </summary>
        private string ResolveUnionType(
            Microsoft.OpenApi.Models.OpenApiSchema schema,
            string propertyContext = null,
            string parentTypeName = null)
        {
            UnionKind kind;
            IList<Microsoft.OpenApi.Models.OpenApiSchema> variants;
            if (schema.OneOf?.Count > 0)
            {
                kind = UnionKind.OneOf;
                variants = schema.OneOf;
            }
            else if (schema.AnyOf?.Count > 0)
            {
                kind = UnionKind.AnyOf;
                variants = schema.AnyOf;
            }
            else if (schema.AllOf?.Count > 0)
            {
                kind = UnionKind.AllOf;
                variants = schema.AllOf;
            }
            else
            {
                // Every caller in this class passes a schema that has a composition, so this
                // branch is reached only from other use.
                throw new NotSupportedException(
                    "Union schema must have OneOf, AnyOf, or AllOf composition");
            }
            if ((kind == UnionKind.OneOf || kind == UnionKind.AnyOf) && variants.Count == 1)
            {
                var onlyVariant = variants[0];
                return ResolveUnionMemberType(onlyVariant);
            }
            if ((kind == UnionKind.AnyOf || kind == UnionKind.OneOf) && variants.Count == 2)
            {
                Microsoft.OpenApi.Models.OpenApiSchema referenced = null;
                bool hasEmptyObject = false;
                foreach (var variant in variants)
                {
                    if (variant.Reference != null)
                    {
                        referenced = variant;
                    }
                    else if (variant.Type == "object"
                        && (variant.Properties == null || variant.Properties.Count == 0)
                        && variant.AdditionalProperties == null)
                    {
                        hasEmptyObject = true;
                    }
                }
                if (referenced != null && hasEmptyObject)
                {
                    return referenced.Reference.ReferenceV3
                        ?? SchemaUtility.BuildReference(referenced.Reference.Type, referenced.Reference.Id);
                }
            }
            // The name depends on the property context and composition kind, not the parent. Two
            // oneOf properties named status in different types therefore share one entry, and the
            // first one registered is returned for the later one.
            string unionName = GenerateUnionName(schema, propertyContext, parentTypeName);
            try
            {
                TypeRegistry.Get(unionName);
                return unionName;
            }
            catch (KeyNotFoundException) { }
            // Member types are collected in variant order, dropping empty results; resolving them
            // can register nested member types. The default is stored as text.
            List<string> memberTypes = new List<string>();
            foreach (var variant in variants)
            {
                string memberType = ResolveUnionMemberType(variant);
                if (!string.IsNullOrEmpty(memberType))
                {
                    memberTypes.Add(memberType);
                }
            }
            CompositionSchema union = new CompositionSchema
	{
		Types = memberTypes,
		Variants = new List<SchemaDefinition>(),
		CompositionType = kind,
		IsNullable = schema.Nullable,
		Description = schema.Description,
		Default = ToAnyValue(schema.Default)?.ToString()
	    };
            // OwnerScriptName is the parent the union was found under; it is null for nested
            // unions reached through ResolveUnionMemberType.
            SchemaDefinition definition = new SchemaDefinition
	{
		TypeName = IdentifierNaming.ToTypeName(unionName),
		ScriptName = unionName,
		TypeKind = SchemaKind.Union,
		Union = union,
		OwnerScriptName = parentTypeName
	    };
            TypeRegistry.AddWithSource(unionName, definition, schema);
            return unionName;
        }

        /// <summary>
        /// With a property context, the name is ToPascalCase(context) plus the composition prefix,
        /// for example ToPascalCase("payment") + "OneOf". Without context, two members give the
        /// first member, "Or", then the second; more members give the prefix plus the first member;
        /// none give the prefix plus "Type", such as OneOfType. Member names are computed even when
        /// a context is present, and computing them resolves the variants, which can register
        /// nested types.
        /// </summary>
        private string GenerateUnionName(
            Microsoft.OpenApi.Models.OpenApiSchema schema,
            string propertyContext = null,
            string parentTypeName = null)
        {
            List<string> memberNames = new List<string>();
            IList<Microsoft.OpenApi.Models.OpenApiSchema> variants = null;
            string prefix = "";
            if (schema.OneOf?.Count > 0)
            {
                variants = schema.OneOf;
                prefix = "OneOf";
            }
            else if (schema.AnyOf?.Count > 0)
            {
                variants = schema.AnyOf;
                prefix = "AnyOf";
            }
            else if (schema.AllOf?.Count > 0)
            {
                variants = schema.AllOf;
                prefix = "AllOf";
            }
            if (variants != null)
            {
                foreach (var variant in variants)
                {
                    string memberType = ResolveUnionMemberType(variant);
                    if (!string.IsNullOrEmpty(memberType))
                    {
                        string memberName = SchemaUtility.ToPascalCase(memberType);
                        memberNames.Add(memberName);
                    }
                }
            }
            if (!string.IsNullOrEmpty(propertyContext))
            {
                return SchemaUtility.ToPascalCase(propertyContext) + prefix;
            }
            if (memberNames.Count == 2)
            {
                return memberNames[0] + "Or" + memberNames[1];
            }
            if (memberNames.Count > 2)
            {
                return prefix + memberNames[0];
            }
            return prefix + "Type";
        }

        /// <summary>
        /// Maps one union variant to a member type name. A $ref with an id becomes
        /// #/components/schemas/ plus the id, whatever the reference type. The four primitive types
        /// pass through. Inline arrays and objects are registered under the fixed contexts
        /// InlineMember and UnionMember, and nested compositions become unions of their own. A
        /// schema with none of these parts is object; anything else, such as {type: array} without
        /// items or type "null", is any.
        /// </summary>
        private string ResolveUnionMemberType(
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            if (schema.Reference != null)
            {
                string id = schema.Reference.Id;
                if (!string.IsNullOrEmpty(id))
                {
                    return "#/components/schemas/" + id;
                }
            }
            if (!string.IsNullOrEmpty(schema.Type)
                && IsPrimitiveType(schema.Type))
            {
                return schema.Type;
            }
            // Every inline array member is named from the same fixed context, and
            // RegisterArrayType adds it without checking for an existing entry.
            if (schema.Type == "array" && schema.Items != null)
            {
                string arrayName = GenerateArrayName(
                    schema,
                    "InlineMember");
                RegisterArrayType(arrayName, schema);
                return arrayName;
            }
            // Inline object members are named from the context UnionMember, for example
            // UnionMemberEntity when the object has id and name properties; an entry already under
            // that name is reused.
            if (schema.Type == "object" || schema.Properties?.Count > 0)
            {
                string objectName = GenerateObjectName(
                    schema,
                    "UnionMember");
                RegisterObjectType(objectName, schema);
                return objectName;
            }
            if ((schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0)
                || schema.AllOf?.Count > 0)
            {
                return ResolveUnionType(
                    schema);
            }
            if (schema != null && schema.Type == null && schema.Reference == null && schema.Properties == null
                && schema.OneOf == null && schema.AnyOf == null && schema.AllOf == null)
            {
                return "object";
            }
            return "any";
        }

        /// <summary>
        /// Only these four type names count as primitives; "null", "array", "object" and any other
        /// value do not.
        /// </summary>
        private bool IsPrimitiveType(string type)
        {
            return type == "string"
                || type == "number"
                || type == "integer"
                || type == "boolean";
        }

        /// <summary>
        /// The schema is not used: the name depends only on the context, giving
        /// ToPascalCase(context) + "Array", or InlineArray with no context.
        /// </summary>
        private string GenerateArrayName(
            Microsoft.OpenApi.Models.OpenApiSchema schema,
            string propertyContext = null)
        {
            if (string.IsNullOrEmpty(propertyContext))
            {
                return "InlineArray";
            }
            return SchemaUtility.ToPascalCase(propertyContext) + "Array";
        }

        /// <summary>
        /// Registers an array definition with its element type and constraints. Unlike
        /// BuildArrayDefinition, it keeps the default value, records no dictionary value type and
        /// resolves items without a name context. An inline object element is therefore named and
        /// registered through GenerateObjectName with the Inline prefix instead of becoming object.
        /// </summary>
        private void RegisterArrayType(
            string arrayName,
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            string elementType;
            if (schema.Items != null)
            {
                elementType = ResolvePropertyType(schema.Items);
            }
            else
            {
                throw new InvalidOperationException(
                    $"Array type '{arrayName}' has no items schema. Cannot determine array element type.");
            }
            ArrayConstraints constraints = new ArrayConstraints
            {
                ElementType = elementType,
                IsNullable = schema.Nullable,
                MinItems = schema.MinItems,
                MaxItems = schema.MaxItems,
                UniqueItems = schema.UniqueItems,
                DefaultValue = ToAnyValue(schema.Default)
            };
            SchemaDefinition definition = new SchemaDefinition
            {
                TypeName = IdentifierNaming.ToTypeName(arrayName),
                ScriptName = arrayName,
                TypeKind = SchemaKind.Array,
                Array = constraints
            };
            TypeRegistry.AddWithSource(arrayName, definition, schema);
        }

        /// <summary>
        /// Naming rules, in order: a Title wins and is converted like a component name;
        /// additionalProperties gives context plus Dictionary; id and name properties give Entity;
        /// error or message give Error; other properties give With plus the PascalCase name of the
        /// first property in map order; an empty object gives Object. The context defaults to
        /// Inline, so {properties: {id, name}} with context Customer gives CustomerEntity. Distinct
        /// schemas can end up with the same name, and RegisterObjectType then keeps the first.
        /// </summary>
        private string GenerateObjectName(
            Microsoft.OpenApi.Models.OpenApiSchema schema,
            string context = null)
        {
            if (!string.IsNullOrEmpty(schema.Title))
            {
                return IdentifierNaming.ToTypeName("#/components/schemas/" + schema.Title);
            }
            if (schema.AdditionalProperties != null)
            {
                if (schema.AdditionalProperties != null)
                {
                    // The value type is resolved only so that any nested type it needs is
                    // registered; the result is discarded.
                    ResolvePropertyType(schema.AdditionalProperties);
                }
                return (context ?? "Inline") + "Dictionary";
            }
            if (schema.Properties?.Count > 0)
            {
                if (schema.Properties.ContainsKey("id")
                    && schema.Properties.ContainsKey("name"))
                {
                    return (context ?? "Inline") + "Entity";
                }
                if (schema.Properties.ContainsKey("error")
                    || schema.Properties.ContainsKey("message"))
                {
                    return (context ?? "Inline") + "Error";
                }
                var firstProperty = schema.Properties.First();
                string firstName = SchemaUtility.ToPascalCase(firstProperty.Key);
                return (context ?? "Inline") + "With" + firstName;
            }
            return (context ?? "Inline") + "Object";
        }

        /// <summary>
        /// Registers an inline object once per name; if the name already exists, the new schema is
        /// ignored. Properties are built with the object name as parent, so nested types created
        /// here are named after it. Those nested types are registered before the object itself.
        /// </summary>
        private void RegisterObjectType(
            string objectName,
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            try
            {
                TypeRegistry.Get(objectName);
                return;
            }
            catch (KeyNotFoundException) { }
            var objectSchema = new ObjectSchema
            {
                RegularProperties = BuildProperties(schema, objectName),
                RequiredPropertyNames = schema.Required?.ToList()
                    ?? new List<string>(),
                AdditionalPropertiesAllowed = IsDictionaryAllowed(schema),
                AdditionalPropertiesType = GetAdditionalPropertiesType(schema),
                MinProperties = schema.MinProperties,
                MaxProperties = schema.MaxProperties,
                DefaultValue = ToAnyValue(schema.Default),
                IsNullable = schema.Nullable,
                DiscriminatorInfo = BuildDiscriminator(schema)
            };
            SchemaDefinition definition = new SchemaDefinition
            {
                TypeName = IdentifierNaming.ToTypeName(objectName),
                ScriptName = objectName,
                TypeKind = SchemaKind.Object,
                Object = objectSchema
            };
            TypeRegistry.AddWithSource(objectName, definition, schema);
        }

        /// <summary>
        /// Returns true whenever an additionalProperties schema is present; otherwise it returns
        /// the AdditionalPropertiesAllowed flag as it stands.
        /// </summary>
        protected bool? IsDictionaryAllowed(
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            if (schema.AdditionalProperties == null)
            {
                return schema.AdditionalPropertiesAllowed;
            }
            return true;
        }

        /// <summary>
        /// Returns null when additional properties are disallowed and object when they are allowed
        /// without a schema. Otherwise it returns the resolved type of the additionalProperties
        /// schema, so {additionalProperties: {type: string}} gives string. Resolving can register a
        /// nested type.
        /// </summary>
        protected string GetAdditionalPropertiesType(
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            if (!schema.AdditionalPropertiesAllowed)
            {
                return null;
            }
            if (schema.AdditionalProperties == null
                && schema.AdditionalPropertiesAllowed)
            {
                return "object";
            }
            if (schema.AdditionalProperties != null)
            {
                return ResolvePropertyType(schema.AdditionalProperties);
            }
            return null;
        }

        /// <summary>
        /// Builds, but does not register, the definition for arrayName; the caller registers it.
        /// Nested arrays recurse with the _Inner suffix and register each inner level, so a
        /// three-level array named Grid gives Grid_Inner and Grid_Inner_Inner. Other items resolve
        /// as array elements named after the array: inline objects become object, and dictionaries
        /// keep their value type in DictionaryValueType. An array with no items schema throws
        /// ArgumentException from ResolvePropertyType.
        /// </summary>
        protected SchemaDefinition BuildArrayDefinition(
            string arrayName,
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            string type;
            string dictValueType = null;
            if (schema.Items?.Type == "array")
            {
                string innerName = $"{arrayName}_Inner";
                var innerDefinition =
                BuildArrayDefinition(
                innerName,
                schema.Items);
                try
                {
                    TypeRegistry.Get(innerName);
                }
                catch (KeyNotFoundException)
                {
                    TypeRegistry.AddWithSource(innerName, innerDefinition, schema.Items);
                }
                type = innerName;
            }
            else
            {
                var itemType = ResolvePropertyType(
                    schema.Items,
                    arrayName + "Item",
                    arrayName,
                    true);
                type = itemType;
                if (type == "dictionary")
                {
                    if (schema.Items?.AdditionalProperties != null)
                    {
                        dictValueType = ResolvePropertyType(
                            schema.Items.AdditionalProperties,
                            arrayName + "Value",
                            arrayName);
                    }
                }
                if (string.IsNullOrEmpty(type))
                {
                    type = "object";
                }
            }
            SchemaDefinition definition = new SchemaDefinition
            {
                TypeName = IdentifierNaming.ToTypeName(arrayName),
                ScriptName = arrayName,
                TypeKind = SchemaKind.Array
            };
            ArrayConstraints constraints = new ArrayConstraints
            {
                ElementType = type,
                DictionaryValueType = dictValueType,
                IsNullable = schema.Nullable,
                MinItems = schema.MinItems,
                MaxItems = schema.MaxItems,
                UniqueItems = schema.UniqueItems
            };
            definition.Array = constraints;
            return definition;
        }

        /// <summary>
        /// Converts an OpenAPI value for storage. Null stays null and objects are returned as they
        /// are. Primitives become the string form of their Value property, read by reflection, so
        /// an integer 5 becomes "5". Arrays and other kinds use ToString.
        /// </summary>
        protected object ToAnyValue(
            Microsoft.OpenApi.Any.IOpenApiAny value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Microsoft.OpenApi.Any.OpenApiObject o)
            {
                return o;
            }
            if (value is Microsoft.OpenApi.Any.IOpenApiPrimitive)
            {
                return value.GetType().GetProperty("Value")?.GetValue(value)?.ToString();
            }
            return value?.ToString();
        }

        /// <summary>
        /// Same conversion as ToAnyValue; this class uses it for property examples.
        /// </summary>
        protected object ToAnyObject(
            Microsoft.OpenApi.Any.IOpenApiAny value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Microsoft.OpenApi.Any.OpenApiObject o)
            {
                return o;
            }
            if (value is Microsoft.OpenApi.Any.IOpenApiPrimitive)
            {
                return value.GetType().GetProperty("Value")?.GetValue(value)?.ToString();
            }
            return value.ToString();
        }

        /// <summary>
        /// Returns null when there is no discriminator. Otherwise it copies the property name and
        /// mapping into a new dictionary, so later edits to either dictionary do not affect the
        /// other; a null mapping gives an empty one.
        /// </summary>
        protected DiscriminatorInfo BuildDiscriminator(
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            if (schema.Discriminator == null)
            {
                return null;
            }
            DiscriminatorInfo discriminator = new DiscriminatorInfo
	{
		PropertyName = schema.Discriminator.PropertyName,
		Mapping = new Dictionary<string, string>()
	    };
            if (schema.Discriminator.Mapping != null)
            {
                foreach (var entry in schema.Discriminator.Mapping)
                {
                    discriminator.Mapping[entry.Key] = entry.Value;
                }
            }
            return discriminator;
        }

        /// <summary>
        /// Reads the x-expandableFields extension as a set of names. A missing extension, a
        /// non-array value or non-string entries contribute nothing, so the result can be empty but
        /// is never null.
        /// </summary>
        protected HashSet<string> GetExpandableFields(
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            HashSet<string> fields = new HashSet<string>();
            if (schema.Extensions?.ContainsKey("x-expandableFields") ?? false)
            {
                if (schema.Extensions["x-expandableFields"]
                    is Microsoft.OpenApi.Any.OpenApiArray values)
                {
                    foreach (var item in values)
                    {
                        if (item is Microsoft.OpenApi.Any.OpenApiString text)
                        {
                            fields.Add(text.Value);
                        }
                    }
                }
            }
            return fields;
        }
    }
}
