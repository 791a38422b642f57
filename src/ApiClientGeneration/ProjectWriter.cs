/*
 * Emits generated code for one OpenAPI property. WriteProperty packs the property's caption, name,
 * title, nullability, visibility and a type hint into a CallbackContext and hands it to the
 * post-processor. The context's InitializeCallback later runs WritePropertyBody, which picks how
 * to declare the property by checking, in a fixed order, default-flagged handling, registered
 * types in the shared ContextStore, recorded union, alias and dictionary names, inline
 * dictionaries and primitives. A property with no primary schema falls back to its title and
 * label, and a property with neither raises an error.
 */
using System;
using Abstractions;
using App.Codegen;
using App.Files;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    /// <summary>
    /// All collaborators come in through the constructor and are stored read-only, so one instance
    /// is bound to one ContextStore and one set of mappers and resolvers.
    /// </summary>
    internal class ProjectWriter : PrimitiveParameterWriter
    {
        /// <summary>
        /// Shared registry read here: typeByName maps schema display names to already-generated
        /// type references, and unionMembersA, unionMembersB and unionMembersC are read for union,
        /// alias and dictionary kinds respectively.
        /// </summary>
        private readonly ContextStore contextStore;
        private readonly TypeMapper typeMapper;
        private readonly NameResolver nameResolver;
        private readonly IReferenceResolver2 referenceResolver2;
        private readonly Definition apiDefinition;
        /// <summary>
        /// Receives whole properties whose definition reports GetIsDefault, bypassing the registry
        /// lookups below.
        /// </summary>
        private readonly IDiscriminatorResolver specialTypeWriter;
        private readonly IReferenceResolver referenceResolver;
        private readonly INullablePropertyHelper nullablePropertyHelper;
        private readonly IPostProcessor postProcessor;

        public ProjectWriter(
            ContextStore contextStore,
            TypeMapper typeMapper,
            NameResolver nameResolver,
            IReferenceResolver2 referenceResolver2,
            Definition apiDefinition,
            IDiscriminatorResolver specialTypeWriter,
            IReferenceResolver referenceResolver,
            INullablePropertyHelper nullablePropertyHelper,
            IPostProcessor postProcessor)
        {
            this.contextStore = contextStore;
            this.typeMapper = typeMapper;
            this.nameResolver = nameResolver;
            this.referenceResolver2 = referenceResolver2;
            this.apiDefinition = apiDefinition;
            this.specialTypeWriter = specialTypeWriter;
            this.referenceResolver = referenceResolver;
            this.nullablePropertyHelper = nullablePropertyHelper;
            this.postProcessor = postProcessor;
        }

        /// <summary>
        /// The property is not written here directly: the write is deferred to InitializeCallback,
        /// so when it runs is up to postProcessor.Execute. DefaultValue carries a type hint. It is
        /// the registered reference when the primary display name is in typeByName, a mapped Type
        /// for a primitive, and null for other kinds or when there is no primary schema.
        /// </summary>
        public void WriteProperty(ISchemaWriter target, string sourceName, string propertyName, PropertyDefinition definition, bool isNullable)
        {
            object defaultValue = null;
            SchemaDefinition primary = definition.GetPrimary();
            if (primary != null && !string.IsNullOrEmpty(primary.DisplayName) && contextStore.typeByName.ContainsKey(primary.DisplayName))
            {
                defaultValue = contextStore.typeByName[primary.DisplayName];
            }
            else if (primary?.GetKind() == SchemaKind.Primitive)
            {
                // A non-empty label takes precedence here, and unlike WritePropertyBody a null
                // result from the label lookup is not retried with ConvertSchemaType.
                defaultValue = !string.IsNullOrEmpty(definition.GetLabel())
                    ? typeMapper.ConvertTypeName(primary.SourceName, definition.GetLabel())
                    : typeMapper.ConvertSchemaType(primary);
            }

            var context = new CallbackContext();
            context.SetCaption(sourceName);
            context.TypeName = propertyName;
            // A missing title becomes an empty tag rather than null.
            context.SetTag(definition.GetTitle() ?? string.Empty);
            context.DefaultValue = defaultValue;
            context.SetMetadata(definition);
            context.SetIsNullable(isNullable);
            context.SetIsKey(isNullable);
            context.SetIsStored(definition.GetIsVisible());
            // The same description writer is built again inside WritePropertyBody, so the
            // configure step and the body write see the same code placeholder.
            context.ConfigureCallback = CreateDescriptionWriter(definition);
            // The lambda captures these arguments so the body is later written with exactly the
            // same inputs.
            context.InitializeCallback = () => WritePropertyBody(target, sourceName, propertyName, definition, isNullable);

            postProcessor.Execute(context, target);
        }

        /// <summary>
        /// Yields null, meaning no description, unless the store's IsRequired flag is set and the
        /// definition has a non-empty code; the builder then receives that code as a placeholder.
        /// </summary>
        private Action<CommentBuilder> CreateDescriptionWriter(PropertyDefinition definition)
        {
            if (!contextStore.IsRequired)
            {
                return null;
            }
            if (string.IsNullOrEmpty(definition.GetCode()))
            {
                return null;
            }
            return builder => builder.AddPlaceholder(definition.GetCode());
        }

        /// <summary>
        /// Stops at the first case that applies, so order matters: a dictionary whose display name
        /// is recorded in unionMembersC is written by that recorded name, not inline. When a
        /// primary schema exists but nothing matches, such as a union with no recorded entry or a
        /// primitive the mapper cannot convert, nothing is written and no error is raised.
        /// </summary>
        private void WritePropertyBody(ISchemaWriter target, string sourceName, string propertyName, PropertyDefinition definition, bool isNullable)
        {
            Action<CommentBuilder> descriptionWriter = CreateDescriptionWriter(definition);
            SchemaDefinition primary = definition.GetPrimary();

            if (primary != null)
            {
                // The default flag is checked before any registry lookup on this path.
                if (definition.GetIsDefault())
                {
                    specialTypeWriter.WriteProperty(target, sourceName, definition, isNullable);
                    return;
                }

                if (!string.IsNullOrEmpty(primary.DisplayName) && contextStore.typeByName.ContainsKey(primary.DisplayName))
                {
                    Builders.ITypeReference typeReference = contextStore.typeByName[primary.DisplayName];
                    // A reference returned by the resolver replaces the registered one; when it
                    // returns null the registered reference is used unchanged.
                    Builders.ITypeReference resolvedReference = referenceResolver.ResolveReference(definition, typeReference);
                    if (resolvedReference != null)
                    {
                        nullablePropertyHelper.AddInstance(target, sourceName, resolvedReference, definition.GetIsVisible(), isNullable, descriptionWriter);
                        return;
                    }
                    nullablePropertyHelper.AddInstance(target, sourceName, typeReference, definition.GetIsVisible(), isNullable, descriptionWriter);
                    return;
                }

                SchemaKind kind = primary.GetKind();
                if (kind == SchemaKind.Union)
                {
                    // Union and alias entries hold the name in Item1, which WriteResolvedName
                    // turns into a Type or a name at write time.
                    if (!string.IsNullOrEmpty(primary.DisplayName) && contextStore.unionMembersA.ContainsKey(primary.DisplayName))
                    {
                        var unionEntry = contextStore.unionMembersA[primary.DisplayName];
                        nullablePropertyHelper.AddInstance(target, sourceName, "$unionType", definition.GetIsVisible(),
                            writer => WriteResolvedName(writer, "$unionType", unionEntry.Item1), isNullable, descriptionWriter);
                        return;
                    }
                }
                else
                {
                    if (kind == SchemaKind.Alias && !string.IsNullOrEmpty(primary.DisplayName) && contextStore.unionMembersB.ContainsKey(primary.DisplayName))
                    {
                        var aliasEntry = contextStore.unionMembersB[primary.DisplayName];
                        nullablePropertyHelper.AddInstance(target, sourceName, "$aliasType", definition.GetIsVisible(),
                            writer => WriteResolvedName(writer, "$aliasType", aliasEntry.Item1), isNullable, descriptionWriter);
                        return;
                    }

                    if (kind == SchemaKind.Dictionary && !string.IsNullOrEmpty(primary.DisplayName) && contextStore.unionMembersC.ContainsKey(primary.DisplayName))
                    {
                        var dictionaryEntry = contextStore.unionMembersC[primary.DisplayName];
                        // Recorded dictionary names are written directly with an empty
                        // type-argument array, without the name resolver.
                        nullablePropertyHelper.AddInstance(target, sourceName, "$dictType", definition.GetIsVisible(),
                            writer => writer.AddPlaceholder("$dictType", dictionaryEntry.Item1, Array.Empty<TypeDescriptor>()), isNullable, descriptionWriter);
                        return;
                    }

                    // Other dictionaries are written inline, with the value's registered type, else
                    // its mapped primitive, else object.
                    if (kind == SchemaKind.Dictionary && primary.GetDictionary() != null)
                    {
                        SchemaDefinition valueSchema = primary.GetDictionary().GetSchema();
                        if (!string.IsNullOrEmpty(valueSchema?.DisplayName) && contextStore.typeByName.TryGetValue(valueSchema.DisplayName, out var valueReference))
                        {
                            // Keys are always string; the value uses the registered reference when
                            // the value schema's display name is in typeByName.
                            nullablePropertyHelper.AddDictionaryInstance(target, sourceName, typeof(string), valueReference, definition.GetIsVisible(), isNullable, descriptionWriter);
                            return;
                        }
                        // For example, a primitive value schema that the mapper turns into int
                        // gives a string-to-int entry; a non-primitive unregistered value, or a
                        // missing value schema, gives object.
                        Type valueType = valueSchema?.GetKind() == SchemaKind.Primitive ? typeMapper.ConvertSchemaType(valueSchema) : null;
                        nullablePropertyHelper.AddDictionaryInstance(target, sourceName, typeof(string), valueType ?? typeof(object), definition.GetIsVisible(), isNullable, descriptionWriter);
                        return;
                    }

                    if (kind == SchemaKind.Primitive)
                    {
                        Type resolvedType = null;
                        // The label lookup is tried first and the schema's own mapping is the
                        // fallback, so a label the mapper does not recognise still yields the
                        // schema-derived type.
                        if (!string.IsNullOrEmpty(definition.GetLabel()))
                        {
                            resolvedType = typeMapper.ConvertTypeName(primary.SourceName, definition.GetLabel());
                        }
                        if (resolvedType == null)
                        {
                            resolvedType = typeMapper.ConvertSchemaType(primary);
                        }
                        if (resolvedType != null)
                        {
                            nullablePropertyHelper.AddInstance(target, sourceName, "$type", definition.GetIsVisible(),
                                writer => writer.AddPlaceholder("$type", resolvedType), isNullable, descriptionWriter);
                            return;
                        }
                    }
                }
                // Reached when a primary schema exists but no case matched; the property is
                // skipped.
                return;
            }

            // Without a primary schema the title is the only type hint; with no title either, the
            // InvalidOperationException at the end is thrown.
            if (!string.IsNullOrEmpty(definition.GetTitle()))
            {
                if (!string.IsNullOrEmpty(definition.GetLabel()))
                {
                    Type namedType = typeMapper.ConvertTypeName(definition.GetTitle(), definition.GetLabel());
                    if (namedType != null)
                    {
                        nullablePropertyHelper.AddInstance(target, sourceName, "$type", definition.GetIsVisible(),
                            writer => writer.AddPlaceholder("$type", namedType), isNullable, descriptionWriter);
                        return;
                    }
                }

                // Here the default flag is checked only after the title-plus-label lookup fails,
                // unlike the primary-schema path where it comes first.
                if (definition.GetIsDefault())
                {
                    specialTypeWriter.WriteExpandedProperty(target, sourceName, definition, isNullable);
                    return;
                }

                // Retries the mapping with the label, which may be empty at this point, before
                // resolving the title as a name.
                Type inferredType = typeMapper.ConvertTypeName(definition.GetTitle(), definition.GetLabel());
                if (inferredType != null)
                {
                    nullablePropertyHelper.AddInstance(target, sourceName, "$type", definition.GetIsVisible(),
                        writer => writer.AddPlaceholder("$type", inferredType), isNullable, descriptionWriter);
                    return;
                }

                nullablePropertyHelper.AddInstance(target, sourceName, "$type", definition.GetIsVisible(),
                    writer => WriteResolvedName(writer, "$type", definition.GetTitle()), isNullable, descriptionWriter);
                return;
            }

            throw new InvalidOperationException("Property '" + propertyName + "' has no type information. This indicates incomplete type extraction from the OpenAPI schema.");
        }

        /// <summary>
        /// Writes whatever the resolver returns: a Type as a type, a string as a name with no type
        /// arguments, and anything else, including null, as object.
        /// </summary>
        private void WriteResolvedName(IValueWriter writer, string key, string name)
        {
            object resolved = nameResolver.ResolveType(name);
            if (resolved is Type resolvedType)
            {
                writer.AddPlaceholder(key, resolvedType);
                return;
            }
            if (resolved is string resolvedName)
            {
                writer.AddPlaceholder(key, resolvedName, Array.Empty<TypeDescriptor>());
                return;
            }
            writer.AddPlaceholder(key, typeof(object));
        }
    }
}
