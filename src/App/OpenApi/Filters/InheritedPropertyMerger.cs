/*
 * Merges allOf inheritance into object schemas in place. For each base name found in the shared
 * schemas dictionary, the schema receives clones of the base's properties it lacks and the base's
 * required names it lacks. A base that has allOf entries of its own is merged first by a recursive
 * call, which also changes that base, and what it gains is then copied down. The first copy of a
 * name wins, so the schema's own properties beat inherited ones and earlier allOf entries beat
 * later ones.
 */
using System.Collections.Generic;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.OpenApi.Filters
{
    /// <summary>
    /// Copies properties and required names from allOf base schemas into the schemas that inherit them.
    /// </summary>
    internal class InheritedPropertyMerger : IAllOfPropertyMerger
    {
        /// <summary>
        /// Copies inherited properties into the schema's properties dictionary.
        /// Properties the schema declares itself are preserved.
        /// </summary>
        public void CopyInheritedProperties(SchemaDefinition schema, Dictionary<string, SchemaDefinition> schemas)
        {
            // Schemas without an object shape or an allOf list are left as they are. From here on,
            // Properties is used without a null check.
            if (schema.ObjectType == null || schema.ObjectType.AllOf == null)
            {
                return;
            }

            foreach (var baseName in schema.ObjectType.AllOf)
            {
                // Base names missing from the dictionary, or naming a schema that is not an
                // object, are skipped without error.
                if (schemas.TryGetValue(baseName, out var baseSchema) &&
                    baseSchema.Kind == SchemaKind.Object &&
                    baseSchema.ObjectType != null)
                {
                    foreach (var kvp in baseSchema.ObjectType.Properties)
                    {
                        // Only add if this property doesn't already exist (preserve explicit properties)
                        if (!schema.ObjectType.Properties.ContainsKey(kvp.Key))
                        {
                            // The property is cloned, so the inheriting schema holds its own
                            // PropertyDefinition instance instead of sharing the base's.
                            schema.ObjectType.Properties[kvp.Key] = CloneProperty(kvp.Value);
                        }
                    }

                    if (baseSchema.ObjectType.Required != null)
                    {
                        // The required list is created when first needed. The Contains check keeps
                        // names unique: base [id, name] merged into [name] gives [name, id].
                        schema.ObjectType.Required ??= new();
                        foreach (var requiredName in baseSchema.ObjectType.Required)
                        {
                            if (!schema.ObjectType.Required.Contains(requiredName))
                            {
                                schema.ObjectType.Required.Add(requiredName);
                            }
                        }
                    }

                    // The base schema inherits from others itself: resolve it first, then copy what it gained
                    if (baseSchema.ObjectType.AllOf != null && baseSchema.ObjectType.AllOf.Count > 0)
                    {
                        // Example: Dog allOf [Animal], Animal allOf [Entity]. Dog first gets
                        // Animal's own name; this call then copies Entity's id into Animal itself,
                        // and the loop below hands id on to Dog.
                        CopyInheritedProperties(baseSchema, schemas);

                        // This second pass adds only what the recursion brought in, because keys
                        // copied by the first pass are skipped.
                        foreach (var kvp in baseSchema.ObjectType.Properties)
                        {
                            if (!schema.ObjectType.Properties.ContainsKey(kvp.Key))
                            {
                                schema.ObjectType.Properties[kvp.Key] = CloneProperty(kvp.Value);
                            }
                        }

                        if (baseSchema.ObjectType.Required != null)
                        {
                            schema.ObjectType.Required ??= new();
                            foreach (var requiredName in baseSchema.ObjectType.Required)
                            {
                                if (!schema.ObjectType.Required.Contains(requiredName))
                                {
                                    schema.ObjectType.Required.Add(requiredName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the listed fields carry over, so a new PropertyDefinition field must be added here
        /// to reach inheriting schemas. Each value is assigned directly, with no nested copying.
        /// </summary>
        private static PropertyDefinition CloneProperty(PropertyDefinition source)
        {
            return new PropertyDefinition
            {
                TypeName = source.TypeName,
                IsRequired = source.IsRequired,
                Description = source.Description,
                IsNullable = source.IsNullable,
                Format = source.Format,
                IsArray = source.IsArray,
                IsReadOnly = source.IsReadOnly,
                MinLength = source.MinLength,
                IsWriteOnly = source.IsWriteOnly,
                MaxLength = source.MaxLength,
                Pattern = source.Pattern,
                DefaultValue = source.DefaultValue,
                Example = source.Example,
                EnumValues = source.EnumValues,
                Minimum = source.Minimum,
                Maximum = source.Maximum,
                IsDeprecated = source.IsDeprecated,
                Title = source.Title,
                MinItems = source.MinItems,
                MaxItems = source.MaxItems,
                ArrayItemTypeName = source.ArrayItemTypeName,
                Discriminator = source.Discriminator
            };
        }
    }
}
