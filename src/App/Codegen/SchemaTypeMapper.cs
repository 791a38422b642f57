using System;
using System.Collections.Generic;
using Abstractions;
using App.OpenApi.Models;

namespace App.Codegen
{
    /// <summary>
    /// Maps schemas to script type information, caching one result per schema instance so repeated
    /// and cyclic references share the same object.
    /// </summary>
    internal class SchemaTypeMapper : ISchemaTypeMapper
    {
        private readonly ContextStore registrationData;
        /// <summary>
        /// Keyed by schema instance; an entry is written before any child schema is resolved, which
        /// is what stops recursive schemas from looping.
        /// </summary>
        private readonly Dictionary<SchemaDefinition, IScriptWriter> schemaResults = new Dictionary<SchemaDefinition, IScriptWriter>();

        public SchemaTypeMapper(ContextStore registrationData)
        {
            this.registrationData = registrationData;
        }

        /// <summary>
        /// Returns null when the entry or its schema is missing. When an original schema is
        /// present, its type info is copied onto a new result tagged with the current schema.
        /// </summary>
        public IScriptWriter ResolveReference(ResponseEntry parameter)
        {
            if (parameter?.GetSchema() == null)
            {
                return null;
            }

            // Resolved even when the original-schema branch returns, so the current schema is
            // always cached and registered.
            IScriptWriter schemaResult = this.GetOrCreateType(parameter.GetSchema());
            if (parameter.HasOriginalSchema() && parameter.OriginalSchema != null)
            {
                IScriptWriter originalResult = this.GetOrCreateType(parameter.OriginalSchema);
                // A fresh object rather than the cached one, so copying the original schema's info
                // never changes the result cached for the current schema.
                IScriptWriter combinedResult = new IScriptWriter() { OriginalSchema = parameter.GetSchema() };
                combinedResult.AddTypeInfo(originalResult.GetTypeReference());
                combinedResult.AddTypeInfo(originalResult.GetClrType());
                combinedResult.AddTypeInfo(originalResult.GetTsType());
                combinedResult.AddTypeInfo(originalResult.GetZodSchema());
                combinedResult.AddTypeInfo(originalResult.GetUnionType());
                return combinedResult;
            }

            return schemaResult;
        }

        public IScriptWriter ResolveType(SchemaDefinition schema)
        {
            if (schema == null)
            {
                return null;
            }

            IScriptWriter result = this.GetOrCreateType(schema);
            return result;
        }

        /// <summary>
        /// Lookup order: local cache, registered reference, shared request types, then a new
        /// result. The schema must not be null, because it is used as a dictionary key.
        /// </summary>
        public IScriptWriter GetOrCreateType(SchemaDefinition schema)
        {
            if (schemaResults.TryGetValue(schema, out IScriptWriter cachedResult))
            {
                return cachedResult;
            }

            // A reference id registered to something other than a schema is wrapped as is and
            // cached under the referencing schema. A schema match replaces the lookup target
            // instead.
            if (!string.IsNullOrEmpty(schema.ReferenceId) && registrationData.RegisteredSchemas.TryGetValue(schema.ReferenceId, out Builders.ITypeReference referenceType))
            {
                if (referenceType is SchemaDefinition actualSchema)
                {
                    // From here on the cache and registration keys are the resolved schema, not
                    // the one passed in.
                    schema = actualSchema;
                }
                else
                {
                    IScriptWriter referenceResult = new IScriptWriter() { OriginalSchema = schema };
                    referenceResult.AddTypeInfo(referenceType);
                    schemaResults[schema] = referenceResult;
                    return referenceResult;
                }
            }

            if (registrationData.TypeScriptRequestTypes.TryGetValue(schema, out IScriptWriter requestTypeResult))
            {
                // Copies the shared result into the local cache so later lookups skip the shared
                // store.
                schemaResults[schema] = requestTypeResult;
                return requestTypeResult;
            }

            IScriptWriter result = new IScriptWriter() { OriginalSchema = schema };
            // Stored in both places before the kind-specific work below, so a self-referencing
            // array or dictionary gets back this partly filled result instead of recursing
            // forever.
            schemaResults[schema] = result;
            registrationData.TypeScriptRequestTypes[schema] = result;

            if (schema.GetKind() == SchemaKind.Primitive)
            {
                result.AddTypeInfo(this.GetPrimitiveType(schema));
                // GetPrimitiveType returns null for binary strings and blobs. A binary format then
                // falls back to the TypeScript name "Blob".
                if (result.GetClrType() == null)
                {
                    if (schema.GetFormatFacet()?.GetFormat() == "binary")
                    {
                        result.AddTypeInfo("Blob");
                    }
                }
            }
            else if (schema.GetKind() == SchemaKind.Any)
            {
                result.AddTypeInfo(typeof(object));
            }
            else if (schema.GetKind() == SchemaKind.Array && schema.GetArraySchema() != null)
            {
                // An array with no items schema keeps an empty result.
                if (schema.GetArraySchema().GetItems() != null)
                {
                    IScriptWriter elementResult = this.GetOrCreateType(schema.GetArraySchema().GetItems());
                    result.AddTypeInfo(elementResult.GetTypeReference());
                    result.AddTypeInfo(elementResult.GetClrType());
                    result.AddTypeInfo(elementResult.GetTsType());
                    result.AddTypeInfo(elementResult.GetZodSchema());
                }
            }
            else if (schema.GetKind() == SchemaKind.Dictionary && schema.GetDictionarySchema()?.GetValueSchema() != null)
            {
                IScriptWriter valueResult = this.GetOrCreateType(schema.GetDictionarySchema().GetValueSchema());
                result.AddTypeInfo(valueResult.GetTypeReference());
                result.AddTypeInfo(valueResult.GetClrType());
                result.AddTypeInfo(valueResult.GetTsType());
                result.AddTypeInfo(valueResult.GetZodSchema());
                // Unlike the array branch, the value's union type is copied too.
                result.AddTypeInfo(valueResult.GetUnionType());
            }
            else if (schema.GetKind() == SchemaKind.Object)
            {
                // Object schemas explicitly record null for both the CLR type and the script type
                // name.
                result.AddTypeInfo((Type)null);
                result.AddTypeInfo((string)null);
            }
            else if (schema.GetKind() == SchemaKind.Unknown)
            {
                result.AddTypeInfo(typeof(object));
            }

            return result;
        }

        /// <summary>
        /// One visited set covers the whole list, so a schema shared by several roots is walked
        /// only once.
        /// </summary>
        public void ResolveAll(List<SchemaDefinition> schemas)
        {
            HashSet<SchemaDefinition> visitedSchemas = new HashSet<SchemaDefinition>();
            foreach (SchemaDefinition schema in schemas)
            {
                this.ResolveWithDependencies(schema, visitedSchemas);
            }
        }

        private IScriptWriter ResolveWithDependencies(SchemaDefinition schema, HashSet<SchemaDefinition> visitedSchemas)
        {
            // If the schema was already seen, its cached result is returned. The last fallback is
            // a new result that is not cached, used for schemas that are visited but not yet
            // resolved.
            if (!visitedSchemas.Add(schema))
            {
                if (schemaResults.TryGetValue(schema, out IScriptWriter cachedResult))
                {
                    return cachedResult;
                }

                if (registrationData.TypeScriptRequestTypes.TryGetValue(schema, out IScriptWriter requestResult))
                {
                    return requestResult;
                }

                return new IScriptWriter() { OriginalSchema = schema };
            }

            // The schema is resolved before its children, so a child that refers back hits the
            // cache.
            IScriptWriter result = this.GetOrCreateType(schema);
            this.ResolveDependencies(schema, visitedSchemas);
            return result;
        }

        /// <summary>
        /// Returns null for non-primitives and for names it does not recognise. The type name is
        /// matched case-insensitively, e.g. "Integer" with format "int64" gives long.
        /// </summary>
        public Type GetPrimitiveType(SchemaDefinition schema)
        {
            if (schema.GetKind() != SchemaKind.Primitive)
            {
                return null;
            }

            string lowerCasedPrimitiveType = schema.TypeName?.ToLowerInvariant();
            switch (lowerCasedPrimitiveType)
            {
                case "string":
                    string format = schema.GetFormatFacet()?.GetFormat();
                    // Null for binary means "no CLR type", which tells GetOrCreateType to use
                    // Blob.
                    return format switch
                    {
                        "binary" => null,
                        "byte" => typeof(string),
                        _ => typeof(string),
                    };
                case "blob":
                    return null;
                case "number":
                    string numberFormat = schema.GetFormatFacet()?.GetFormat();
                    // A "number" with an integer format maps to int or long. Any other or missing
                    // format defaults to double.
                    return numberFormat switch
                    {
                        "float" => typeof(float),
                        "double" => typeof(double),
                        "int32" => typeof(int),
                        "int64" => typeof(long),
                        _ => typeof(double),
                    };
                case "integer":
                    string integerFormat = schema.GetFormatFacet()?.GetFormat();
                    return integerFormat switch
                    {
                        "int32" => typeof(int),
                        "int64" => typeof(long),
                        _ => typeof(int),
                    };
                case "boolean":
                    return typeof(bool);
                case "object":
                    return typeof(object);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Walks every nested schema slot: array items, object properties, composition members,
        /// tuple items and dictionary values. Each child goes through the shared visited set.
        /// </summary>
        private void ResolveDependencies(SchemaDefinition schema, HashSet<SchemaDefinition> visitedSchemas)
        {
            if (schema.GetArraySchema()?.GetItems() != null)
            {
                this.ResolveWithDependencies(schema.GetArraySchema().GetItems(), visitedSchemas);
            }

            if (schema.GetObjectSchema()?.Properties != null)
            {
                foreach (PropertyDefinition property in schema.GetObjectSchema().Properties.Values)
                {
                    if (property.GetSchema() != null)
                    {
                        this.ResolveWithDependencies(property.GetSchema(), visitedSchemas);
                    }

                    if (property.GetItemsSchema() != null)
                    {
                        this.ResolveWithDependencies(property.GetItemsSchema(), visitedSchemas);
                    }

                    if (property.GetAdditionalPropertiesSchema() != null)
                    {
                        this.ResolveWithDependencies(property.GetAdditionalPropertiesSchema(), visitedSchemas);
                    }
                }
            }

            if (schema.GetComposition()?.GetSchemas() != null)
            {
                foreach (SchemaDefinition value in schema.GetComposition().GetSchemas())
                {
                    if (value is not null)
                    {
                        this.ResolveWithDependencies(value, visitedSchemas);
                    }
                }
            }

            if (schema.GetTupleSchema()?.GetItemSchema() != null)
            {
                this.ResolveWithDependencies(schema.GetTupleSchema().GetItemSchema(), visitedSchemas);
            }

            if (schema.GetDictionarySchema()?.GetValueSchema() != null)
            {
                this.ResolveWithDependencies(schema.GetDictionarySchema().GetValueSchema(), visitedSchemas);
            }
        }
    }
}
