/*
 * Maps schema definitions to result objects that describe their generated type, caching results
 * both locally and in the shared context store. GetOrCreateType is the core step. It checks the
 * local cache, follows a schema's reference id through the store's type map, checks the store's
 * shared node cache, and otherwise creates a result, caches it in both places and fills it by
 * schema kind. ResolveReference and ResolveType serve single parameters and schemas. ResolveAll
 * walks every schema and the schemas it refers to, so the caches are filled ahead of use.
 */
using System;
using System.Collections.Generic;
using Abstractions;
using App.OpenApi.Models;

namespace App.Codegen
{
    internal class SchemaTypeMapper : SymbolResolver
    {
        /// <summary>
        /// Shared with other components; its typeByName and nodeCache maps are read here, and
        /// nodeCache is also written.
        /// </summary>
        private readonly ContextStore registrationData;
        /// <summary>
        /// Per-instance cache keyed by schema object, checked before the shared node cache.
        /// </summary>
        private readonly Dictionary<SchemaDefinition, IScriptWriter> schemaResults = new Dictionary<SchemaDefinition, IScriptWriter>();

        public SchemaTypeMapper(ContextStore registrationData)
        {
            this.registrationData = registrationData;
        }

        public IScriptWriter ResolveReference(ResponseEntry parameter)
        {
            // Returns null when the parameter or its schema type is missing.
            if (parameter?.GetSchemaType() == null)
            {
                return null;
            }

            IScriptWriter schemaResult = this.GetOrCreateType(parameter.GetSchemaType());
            // For a deprecated parameter with an item type, the result keeps the parameter's
            // schema as its record but takes all five type fields from the item type's result.
            // This combined result is not cached, so each call builds a new one; the schema's own
            // result is still created and cached above.
            if (parameter.GetIsDeprecated() && parameter.ItemType != null)
            {
                IScriptWriter originalResult = this.GetOrCreateType(parameter.ItemType);
                IScriptWriter combinedResult = new IScriptWriter() { Record = parameter.GetSchemaType() };
                combinedResult.SetResolver(originalResult.GetResolver());
                combinedResult.SetPayloadType(originalResult.GetPayloadType());
                combinedResult.SetKey(originalResult.GetKey());
                combinedResult.SetFormatter(originalResult.GetFormatter());
                combinedResult.SetProvider(originalResult.GetProvider());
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

        public IScriptWriter GetOrCreateType(SchemaDefinition schema)
        {
            // The schema is a dictionary key, so it must not be null. ResolveType and
            // ResolveReference screen out nulls before calling here.
            if (schemaResults.TryGetValue(schema, out IScriptWriter cachedResult))
            {
                return cachedResult;
            }

            // A reference that maps to another schema replaces the current one, so the rest of the
            // method works on the target. A reference that maps to some other kind of type becomes
            // a result carrying it as resolver, cached under the referring schema.
            if (!string.IsNullOrEmpty(schema.ReferenceId) && registrationData.typeByName.TryGetValue(schema.ReferenceId, out Builders.ITypeReference referenceType))
            {
                if (referenceType is SchemaDefinition actualSchema)
                {
                    // From here the result is cached under the target schema. Later calls with the
                    // referring schema miss the local cache, repeat this lookup, and are served
                    // from the shared node cache.
                    schema = actualSchema;
                }
                else
                {
                    IScriptWriter referenceResult = new IScriptWriter() { Record = schema };
                    referenceResult.SetResolver(referenceType);
                    schemaResults[schema] = referenceResult;
                    return referenceResult;
                }
            }

            // A result already created by another user of the same store is reused and copied into
            // the local cache.
            if (registrationData.nodeCache.TryGetValue(schema, out IScriptWriter requestTypeResult))
            {
                schemaResults[schema] = requestTypeResult;
                return requestTypeResult;
            }

            // The result goes into both caches before its fields are filled. A schema that reaches
            // itself through its element or value schema therefore gets this unfinished result
            // back instead of recursing without end.
            IScriptWriter result = new IScriptWriter() { Record = schema };
            schemaResults[schema] = result;
            registrationData.nodeCache[schema] = result;

            // Kinds other than those handled below leave the result with no fields set.
            if (schema.GetKind() == SchemaKind.Primitive)
            {
                result.SetPayloadType(this.GetPrimitiveType(schema));
                if (result.GetPayloadType() == null)
                {
                    // A binary string has no CLR payload type, so it is keyed as "Blob" instead.
                    if (schema.GetFormat()?.GetName() == "binary")
                    {
                        result.SetKey("Blob");
                    }
                }
            }
            else if (schema.GetKind() == SchemaKind.Any)
            {
                result.SetPayloadType(typeof(object));
            }
            else if (schema.GetKind() == SchemaKind.Array && schema.GetArrayType() != null)
            {
                // An array result takes its element's resolver, payload type, key and formatter,
                // so the array is described by its element type. Unlike the dictionary case, the
                // provider is not copied.
                if (schema.GetArrayType().GetOptions() != null)
                {
                    IScriptWriter elementResult = this.GetOrCreateType(schema.GetArrayType().GetOptions());
                    result.SetResolver(elementResult.GetResolver());
                    result.SetPayloadType(elementResult.GetPayloadType());
                    result.SetKey(elementResult.GetKey());
                    result.SetFormatter(elementResult.GetFormatter());
                }
            }
            else if (schema.GetKind() == SchemaKind.Dictionary && schema.GetDictionary()?.GetSchema() != null)
            {
                // A dictionary result likewise takes the value schema's fields, provider included.
                IScriptWriter valueResult = this.GetOrCreateType(schema.GetDictionary().GetSchema());
                result.SetResolver(valueResult.GetResolver());
                result.SetPayloadType(valueResult.GetPayloadType());
                result.SetKey(valueResult.GetKey());
                result.SetFormatter(valueResult.GetFormatter());
                result.SetProvider(valueResult.GetProvider());
            }
            else if (schema.GetKind() == SchemaKind.Object)
            {
                // Object schemas get an explicitly cleared payload type and key.
                result.SetPayloadType((Type)null);
                result.SetKey((string)null);
            }
            else if (schema.GetKind() == SchemaKind.Unknown)
            {
                result.SetPayloadType(typeof(object));
            }

            return result;
        }

        public void ResolveAll(List<SchemaDefinition> schemas)
        {
            // One visited set is shared across all roots, so a schema reachable from several roots
            // is expanded only once.
            HashSet<SchemaDefinition> visitedSchemas = new HashSet<SchemaDefinition>();
            foreach (SchemaDefinition schema in schemas)
            {
                this.ResolveWithDependencies(schema, visitedSchemas);
            }
        }

        private IScriptWriter ResolveWithDependencies(SchemaDefinition schema, HashSet<SchemaDefinition> visitedSchemas)
        {
            // A schema seen before returns its cached result. If none exists yet, a fresh result
            // is returned without being cached, so cycles end here.
            if (!visitedSchemas.Add(schema))
            {
                if (schemaResults.TryGetValue(schema, out IScriptWriter cachedResult))
                {
                    return cachedResult;
                }

                if (registrationData.nodeCache.TryGetValue(schema, out IScriptWriter requestResult))
                {
                    return requestResult;
                }

                return new IScriptWriter() { Record = schema };
            }

            // The schema's own result is created before its dependencies, matching the cache-first
            // order GetOrCreateType relies on for cycles.
            IScriptWriter result = this.GetOrCreateType(schema);
            this.ResolveDependencies(schema, visitedSchemas);
            return result;
        }

        public Type GetPrimitiveType(SchemaDefinition schema)
        {
            // Returns null for non-primitive schemas and for primitive names or formats with no
            // CLR equivalent.
            if (schema.GetKind() != SchemaKind.Primitive)
            {
                return null;
            }

            // Matching is case-insensitive, and a null type name falls to the default case and
            // yields null. Example: TypeName "Integer" with format "int64" gives long, while
            // "Number" with no format gives double.
            string lowerCasedPrimitiveType = schema.TypeName?.ToLowerInvariant();
            switch (lowerCasedPrimitiveType)
            {
                case "string":
                    string format = schema.GetFormat()?.GetName();
                    // Binary strings give null so the caller can key them as a blob; "byte" and
                    // every other format map to string.
                    return format switch
                    {
                        "binary" => null,
                        "byte" => typeof(string),
                        _ => typeof(string),
                    };
                case "blob":
                    return null;
                case "number":
                    string numberFormat = schema.GetFormat()?.GetName();
                    return numberFormat switch
                    {
                        "float" => typeof(float),
                        "double" => typeof(double),
                        "int32" => typeof(int),
                        "int64" => typeof(long),
                        _ => typeof(double),
                    };
                case "integer":
                    string integerFormat = schema.GetFormat()?.GetName();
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
        /// Return values are discarded. Each call only fills the caches, for array items, the three
        /// schemas of each object property, composition members (nulls skipped), and a dictionary's
        /// item and value schemas.
        /// </summary>
        private void ResolveDependencies(SchemaDefinition schema, HashSet<SchemaDefinition> visitedSchemas)
        {
            if (schema.GetArrayType()?.GetOptions() != null)
            {
                this.ResolveWithDependencies(schema.GetArrayType().GetOptions(), visitedSchemas);
            }

            if (schema.GetObjectType()?.Properties != null)
            {
                foreach (PropertyDefinition property in schema.GetObjectType().Properties.Values)
                {
                    if (property.GetPrimary() != null)
                    {
                        this.ResolveWithDependencies(property.GetPrimary(), visitedSchemas);
                    }

                    if (property.GetSecondary() != null)
                    {
                        this.ResolveWithDependencies(property.GetSecondary(), visitedSchemas);
                    }

                    if (property.GetTertiary() != null)
                    {
                        this.ResolveWithDependencies(property.GetTertiary(), visitedSchemas);
                    }
                }
            }

            if (schema.GetComposition()?.GetMetadataList() != null)
            {
                foreach (SchemaDefinition value in schema.GetComposition().GetMetadataList())
                {
                    if (value is not null)
                    {
                        this.ResolveWithDependencies(value, visitedSchemas);
                    }
                }
            }

            if (schema.GetDictionary()?.GetItemSchema() != null)
            {
                this.ResolveWithDependencies(schema.GetDictionary().GetItemSchema(), visitedSchemas);
            }

            if (schema.GetDictionary()?.GetSchema() != null)
            {
                this.ResolveWithDependencies(schema.GetDictionary().GetSchema(), visitedSchemas);
            }
        }
    }
}
