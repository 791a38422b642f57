using System;
using System.Collections.Generic;
using App.Files;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    /// <summary>
    /// Handler for alias types
    /// </summary>
    internal class AliasPropertyWriter : IAliasPropertyHandler
    {
        private readonly INullablePropertyHelper nullablePropertyHelper;

        public AliasPropertyWriter(INullablePropertyHelper nullablePropertyHelper)
        {
            this.nullablePropertyHelper = nullablePropertyHelper ?? throw new ArgumentNullException(nameof(nullablePropertyHelper));
        }

        /// <summary>
        /// This is true only when the referenced schema exists, is an alias and has a non-empty
        /// ReferenceId. That is the same condition WriteAliasProperty enforces by throwing.
        /// </summary>
        public bool IsAliasProperty(PropertyDefinition schema)
        {
            return schema.GetReferencedSchema() != null &&
                   schema.GetReferencedSchema().SelectSchemaType() == SchemaKind.Alias &&
                   !string.IsNullOrEmpty(schema.GetReferencedSchema().ReferenceId);
        }

        public void WriteAliasProperty(ISchemaWriter builder, string propertyName, PropertyDefinition schema,
            IDictionary<string, (string, TypeDescriptor)> aliasTypes,
            IDictionary<string, ITypeReference> aliasTypeReferences,
            HashSet<string> aliasTypeReferencesSet)
        {
            // This guards callers that skip IsAliasProperty, so a missing reference fails loudly
            // instead of writing an untyped property.
            if (schema.GetReferencedSchema() == null || string.IsNullOrEmpty(schema.GetReferencedSchema().ReferenceId))
            {
                throw new InvalidOperationException($"Alias property '{propertyName}' has no resolved type information.");
            }

            var refSchema = schema.GetReferencedSchema();
            if (aliasTypes.ContainsKey(refSchema.ReferenceId))
            {
                var aliasRef = aliasTypes[refSchema.ReferenceId];
                // A generated alias type reference is preferred. Otherwise the alias name string
                // from aliasTypes is used as the type.
                if (aliasTypeReferences.ContainsKey(aliasRef.Item1))
                {
                    // Property type is the alias type (possibly nullable)
                    var aliasReference = aliasTypeReferences[aliasRef.Item1];
                    if (schema.IsNullable())
                    {
                        // "$aliasType" is a placeholder name that the b.Type callback binds to the
                        // actual alias type.
                        nullablePropertyHelper.AddNullableProperty(builder, propertyName, "$aliasType", true,
                            b => b.Type("$aliasType", aliasReference));
                    }
                    else
                    {
                        builder.AddProperty(propertyName, "$aliasType", b => b.Type("$aliasType", aliasReference));
                    }
                }
                else
                {
                    if (schema.IsNullable())
                    {
                        nullablePropertyHelper.AddNullableProperty(builder, propertyName, "$aliasType", true,
                            b => b.Type("$aliasType", aliasRef.Item1));
                    }
                    else
                    {
                        builder.AddProperty(propertyName, "$aliasType", b => b.Type("$aliasType", aliasRef.Item1));
                    }
                }

                // The import is recorded only for known aliases. The fallback branch below writes
                // a name without recording any import.
                aliasTypeReferencesSet.Add(refSchema.ReferenceId);
            }
            else
            {
                // Unknown alias type - use the schema name as a fallback type name
                var fallbackType = refSchema.Name ?? "unknown";

                // The fallback writes the type as raw text, so nullability is spelled as a union
                // with null. Only the schema name or "unknown" is used, with no import.
                if (schema.IsNullable())
                {
                    builder.AddProperty(fallbackType + " | null", propertyName);
                }
                else
                {
                    builder.AddProperty(fallbackType, propertyName);
                }
            }
        }
    }
}
