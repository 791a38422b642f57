/*
 * Chooses the type a generated property gets: an existing union member, a string-or-type union, or
 * a three-way union that also admits a "Deleted"-prefixed variant. Both public methods read the
 * shared lookups in the context store (typeByName, unionMembersA and unionMembersB) without
 * changing them. They turn schema names into type names through the reference resolver, then call
 * the schema writer's AddMember with a callback that fills the chosen type's placeholders. Private
 * helpers check whether a deleted variant exists and turn a name into a Type, a named placeholder
 * or an object fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Files;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    internal class DiscriminatorResolver : IDiscriminatorResolver
    {
        /// <summary>
        /// Holds the shared name-to-type and union-member maps that every branch below looks up.
        /// </summary>
        private readonly ContextStore componentProcessor;
        private readonly NameResolver nameResolver;
        private readonly IReferenceResolver2 typeTranslatePathResolver;
        private readonly IEmitOptionsProvider variableNamingConvention;

        public DiscriminatorResolver(
            ContextStore componentProcessor,
            NameResolver nameResolver,
            IReferenceResolver2 typeTranslatePathResolver,
            IEmitOptionsProvider variableNamingConvention)
        {
            this.componentProcessor = componentProcessor;
            this.nameResolver = nameResolver;
            this.typeTranslatePathResolver = typeTranslatePathResolver;
            this.variableNamingConvention = variableNamingConvention;
        }

        /// <summary>
        /// The checks run in order and the first match returns, so a display name found in
        /// unionMembersA never reaches the typeByName branch.
        /// </summary>
        public void WriteProperty(ISchemaWriter please, string name, PropertyDefinition s, bool isRequired)
        {
            // This branch needs a reference schema whose display name is a key of unionMembersA.
            if (s.GetPrimary().GetKind() == SchemaKind.Reference &&
                !string.IsNullOrEmpty(s.GetPrimary().DisplayName) &&
                componentProcessor.unionMembersA.ContainsKey(s.GetPrimary().DisplayName))
            {
                var union = componentProcessor.unionMembersA[s.GetPrimary().DisplayName];
                please.AddMember(name, "$unionType", custom =>
                {
                    // Item1 of the union entry is the type name that gets resolved into the
                    // placeholder.
                    customObjectInitialization(custom, "$unionType", union.Item1);
                }, null, false, null, null);
                return;
            }

            if (!string.IsNullOrEmpty(s.GetPrimary().DisplayName) &&
                componentProcessor.typeByName.ContainsKey(s.GetPrimary().DisplayName))
            {
                var componentModel = componentProcessor.typeByName[s.GetPrimary().DisplayName];
                // The lookup above uses DisplayName, but the type name comes from SourceName, so
                // the two can differ.
                var definitionName = typeTranslatePathResolver.GetTypeName(s.GetPrimary().SourceName);
                var definitionDeletedName = getNameWithDeletedPrefix(definitionName);
                // If a "Deleted" variant is known, the property becomes a three-way union, for
                // example string | Customer | DeletedCustomer.
                if (hasRuntimeType(definitionDeletedName))
                {
                    var deletedTypeName = variableNamingConvention.BuildInlineUnion(new List<string> { "$stringType", "$type", "$deleted" });
                    please.AddMember(name, deletedTypeName, custom =>
                    {
                        custom.AddPlaceholder("$stringType", typeof(string));
                        custom.AddPlaceholder("$type", componentModel);
                        custom.AddPlaceholder("$deleted", definitionDeletedName, Array.Empty<TypeDescriptor>());
                    }, null, false, null, null);
                    return;
                }

                var typeName = variableNamingConvention.BuildInlineUnion(new List<string> { "$stringType", "$type" });
                please.AddMember(name, typeName, custom =>
                {
                    custom.AddPlaceholder("$stringType", typeof(string));
                    custom.AddPlaceholder("$type", componentModel);
                }, null, false, null, null);

                return;
            }

            // Fallback for names missing from both maps.
            var definition = typeTranslatePathResolver.GetTypeName(s.GetPrimary().SourceName);
            // A name that is already some union member's Item1 is used as the member type
            // directly, so the callback adds no placeholders.
            if (componentProcessor.unionMembersA.Any(u => u.Value.Item1 == definition))
            {
                please.AddMember(name, definition, custom =>
                {
                }, null, false, null, null);
                return;
            }

            // propertyDefinition returns either a known type name or a literal union text, which
            // customObjectInitialization then resolves.
            var expandedType = propertyDefinition(s.GetPrimary());
            please.AddMember(name, "$expandedType", custom =>
            {
                customObjectInitialization(custom, "$expandedType", expandedType);
            }, null, false, null, null);
        }

        /// <summary>
        /// Follows the same pattern as WriteProperty, but keys on the schema title rather than its
        /// source name and passes isRequired through to AddMember.
        /// </summary>
        public void WriteExpandedProperty(ISchemaWriter please, string name, PropertyDefinition s, bool isRequired)
        {
            var definitionComponent = typeTranslatePathResolver.GetTypeName(s.GetTitle());
            if (componentProcessor.unionMembersA.Any(u => u.Value.Item1 == definitionComponent))
            {
                please.AddMember(name, definitionComponent, custom =>
                {
                }, null, isRequired, null, null);
                return;
            }

            // Same lookup as definitionComponent above, repeated for this branch.
            var definition = typeTranslatePathResolver.GetTypeName(s.GetTitle());
            var exDeleted = getNameWithDeletedPrefix(definition);

            if (hasRuntimeType(exDeleted))
            {
                var deletedTypeName = variableNamingConvention.BuildInlineUnion(new List<string> { "$string", "$expanded", "$deleted" });
                please.AddMember(name, deletedTypeName, custom =>
                {
                    custom.AddPlaceholder("$string", typeof(string));
                    customObjectInitialization(custom, "$expanded", definition);
                    customObjectInitialization(custom, "$deleted", exDeleted);
                }, null, isRequired, null, null);
                return;
            }

            var typeName = variableNamingConvention.BuildInlineUnion(new List<string> { "$string", "$expanded" });
            please.AddMember(name, typeName, custom =>
            {
                custom.AddPlaceholder("$string", typeof(string));
                customObjectInitialization(custom, "$expanded", definition);
            }, null, isRequired, null, null);
        }

        private string getNameWithDeletedPrefix(string s)
        {
            return "Deleted" + s;
        }

        private bool hasRuntimeType(string name)
        {
            // The map key has a lower-cased first letter, so "DeletedCustomer" becomes
            // "#/components/schemas/deletedCustomer"; name must be non-empty, which holds because
            // callers always add the "Deleted" prefix.
            var definitionModelName = $"#/components/schemas/{char.ToLowerInvariant(name[0])}{name.Substring(1)}";
            // A name counts as present if it is a schema key or the Item1 of an entry in either
            // union map.
            var result = componentProcessor.typeByName.ContainsKey(definitionModelName) ||
                       componentProcessor.unionMembersA.Any(kvp => kvp.Value.Item1 == name) ||
                       componentProcessor.unionMembersB.Any(kvp => kvp.Value.Item1 == name);

            return result;
        }

        private string propertyDefinition(SchemaDefinition s)
        {
            var proposedTypeName1 = typeTranslatePathResolver.GetTypeName(s.SourceName);
            // A name the name resolver already knows is returned unchanged, with no union around
            // it.
            var hasComponent = nameResolver.IsKnownType(proposedTypeName1);

            if (hasComponent)
            {
                return proposedTypeName1;
            }

            // Gives the same value as proposedTypeName1 and is used as the second member of the
            // union text.
            var stringType = typeTranslatePathResolver.GetTypeName(s.SourceName);
            var deletedComponentKey = getNameWithDeletedPrefix(stringType);
            var deletedComponent = hasRuntimeType(deletedComponentKey);
            if (deletedComponent)
            {
                // For "Customer" with a known "DeletedCustomer", this returns "string | Customer |
                // DeletedCustomer".
                return "string | " + stringType + " | " + deletedComponentKey;
            }

            return "string | " + stringType;
        }

        private void customObjectInitialization(IValueWriter custom, string name, string value)
        {
            // ResolveType returns an object that may be a Type, a string or neither, and each case
            // gets a different placeholder form.
            var resolved = nameResolver.ResolveType(value);
            var resolvedType = resolved as Type;
            if (resolvedType != null)
            {
                custom.AddPlaceholder(name, resolvedType);
                return;
            }

            var resolvedName = resolved as string;
            if (resolvedName != null)
            {
                custom.AddPlaceholder(name, resolvedName, Array.Empty<TypeDescriptor>());
                return;
            }

            // Anything that is neither a Type nor a string becomes an object placeholder, so the
            // placeholder is still added.
            custom.AddPlaceholder(name, typeof(object));
        }
    }
}
