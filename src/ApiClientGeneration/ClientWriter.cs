/*
 * Emits one generic type for a schema that heads an operation group and records the result in the
 * shared context under the schema's display name. The type gets a type parameter named T and one
 * member per schema property. The discriminator property is left out of the members, and whether T
 * is configured against it depends on the group being valid. Member types come from a small switch
 * on each property's title.
 */
using System;
using System.Linq;

namespace ApiClientGeneration
{
    internal class ClientWriter : Abstractions.IClientWriter
    {
        public void EmitSchema(App.Codegen.Definition definition, App.OpenApi.Models.SchemaDefinition schema, Abstractions.OperationGrouper.OperationGroup group, App.Bootstrap.AngularOptions options)
        {
            var typeName = referenceResolver.GetTypeName(schema.SourceName);
            definition.Configure(typeName, (Builders.StringFileOptions body) =>
            {
                // A valid group with a discriminator passes the discriminator name when
                // configuring T. Otherwise T is declared through ForProperty with no property
                // name.
                if (group.IsValid && !string.IsNullOrEmpty(group.DiscriminatorName))
                {
                    ((Builders.IBodyWriter<Builders.StringFileOptions>)body).Configure((Builders.IRuleChain rules) =>
                    {
                        rules.ConfigureProperty("T", property => { property.ForProperty(group.DiscriminatorName, null); });
                    });
                }
                else
                {
                    ((Builders.IBodyWriter<Builders.StringFileOptions>)body).Configure((Builders.IRuleChain rules) => { rules.ForProperty("T", null); });
                }

                if (schema.GetObjectType()?.Properties != null)
                {
                    body.Configure((Builders.ISchemaWriter writer) =>
                    {
                        foreach (var property in schema.GetObjectType().Properties)
                        {
                            // The discriminator is skipped here. For an invalid group it is added
                            // back once after the loop, typed as object.
                            if (property.Key == group.DiscriminatorName)
                            {
                                continue;
                            }

                            var propertyType = MapPropertyType(property.Value);
                            var propertyName = property.Key;
                            // Keys that are not plain identifiers are wrapped in single quotes, so
                            // "e-mail" becomes 'e-mail' and "2fa" becomes '2fa'. The Length > 0
                            // guard keeps an empty key from being indexed.
                            if (property.Key.Contains('@') || property.Key.Contains('.') || property.Key.Contains('-') ||
                                property.Key.Contains(' ') || property.Key.Contains('/') || property.Key.Contains('\\') ||
                                property.Key.Contains('*') || property.Key.Length > 0 && char.IsDigit(property.Key[0]))
                            {
                                propertyName = "'" + property.Key + "'";
                            }

                            writer.AddMember(propertyType, propertyName, property.Value.GetIsVisible(), false, null, null);
                        }

                        if (!group.IsValid && !string.IsNullOrEmpty(group.DiscriminatorName))
                        {
                            writer.AddMember(typeof(object), group.DiscriminatorName, null, false, null, null);
                        }
                    });
                }
            }, out Builders.IValueHolder holder);
            // All three maps are keyed by DisplayName, so a later schema with the same display
            // name overwrites these entries. ModelEmitter reads typeByName to skip schemas already
            // emitted.
            context.responseSchemas[schema.DisplayName] = holder;
            context.typeByName[schema.DisplayName] = (Builders.ITypeReference) holder;
            context.schemaByName[schema.DisplayName] = schema;
        }

        private Type MapPropertyType(App.OpenApi.Models.PropertyDefinition property)
        {
            // Maps by title, compared in lower case. "integer" and "number" both give int, while a
            // missing or unrecognised title gives object.
            return property.GetTitle()?.ToLower() switch
            {
                "string" => typeof(string),
                "integer" => typeof(int),
                "number" => typeof(int),
                "boolean" => typeof(bool),
                "array" => typeof(object[]),
                _ => typeof(object)
            };
        }

        public ClientWriter(Abstractions.ContextStore store, App.Files.IReferenceResolver2 resolver)
        {
            context = store;
            referenceResolver = resolver;
        }

        private Abstractions.ContextStore context;
        private App.Files.IReferenceResolver2 referenceResolver;
    }
}
