/*
 * Emits a property whose type is an alias schema, resolved through the primary schema's reference
 * id. IsAliasProperty decides whether a property takes this path. WriteAliasProperty then looks
 * the id up in the alias map and prefers a generated type reference keyed by the alias name,
 * falling back to the bare name. Nullable properties are routed through the injected nullable
 * helper, and resolved ids are collected in a caller-owned set, while ids missing from the map
 * fall back to the schema's own name.
 */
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
        /// True only when the primary schema exists, has alias kind and carries a non-empty
        /// reference id; WriteAliasProperty rechecks the first and last of these but not the kind.
        /// </summary>
        public bool IsAliasProperty(PropertyDefinition schema)
        {
            return schema.GetPrimary() != null &&
                   schema.GetPrimary().GetKind() == SchemaKind.Alias &&
                   !string.IsNullOrEmpty(schema.GetPrimary().ReferenceId);
        }

        public void WriteAliasProperty(ISchemaWriter builder, string propertyName, PropertyDefinition schema,
            IDictionary<string, (string, TypeDescriptor)> aliasTypes,
            IDictionary<string, ITypeReference> aliasTypeReferences,
            HashSet<string> aliasTypeReferencesSet)
        {
            if (schema.GetPrimary() == null || string.IsNullOrEmpty(schema.GetPrimary().ReferenceId))
            {
                throw new InvalidOperationException($"Alias property '{propertyName}' has no resolved type information.");
            }

            var refSchema = schema.GetPrimary();
            if (aliasTypes.ContainsKey(refSchema.ReferenceId))
            {
                var aliasRef = aliasTypes[refSchema.ReferenceId];
                // Item1 is the alias type name. Example: id "UserId" mapped to ("UserIdAlias", …)
                // fills the $aliasType placeholder with the reference stored under "UserIdAlias"
                // if there is one, else with the string "UserIdAlias".
                if (aliasTypeReferences.ContainsKey(aliasRef.Item1))
                {
                    // Property type is the alias type (possibly nullable)
                    var aliasReference = aliasTypeReferences[aliasRef.Item1];
                    if (schema.IsNullable)
                    {
                        nullablePropertyHelper.AddInstance(builder, propertyName, "$aliasType", true,
                            b => b.AddPlaceholder("$aliasType", aliasReference));
                    }
                    else
                    {
                        builder.AddMember(propertyName, "$aliasType", b => b.AddPlaceholder("$aliasType", aliasReference));
                    }
                }
                else
                {
                    if (schema.IsNullable)
                    {
                        nullablePropertyHelper.AddInstance(builder, propertyName, "$aliasType", true,
                            b => b.AddPlaceholder("$aliasType", aliasRef.Item1));
                    }
                    else
                    {
                        builder.AddMember(propertyName, "$aliasType", b => b.AddPlaceholder("$aliasType", aliasRef.Item1));
                    }
                }

                // Recorded only on this path; the fallback below adds nothing to the set.
                aliasTypeReferencesSet.Add(refSchema.ReferenceId);
            }
            else
            {
                // Unknown alias type - use the schema name as a fallback type name
                var fallbackType = refSchema.Name ?? "unknown";

                // When the schema has no name the type becomes "unknown"; a nullable property gets
                // its type written as "X | null" here instead of going through the nullable
                // helper.
                if (schema.IsNullable)
                {
                    builder.AddMember(fallbackType + " | null", propertyName);
                }
                else
                {
                    builder.AddMember(fallbackType, propertyName);
                }
            }
        }
    }
}
