/*
 * Turns a reflected property of a generated type into declaration text. FormatPropertyType picks
 * one of three paths by the runtime class of the property object. NullableMapping and
 * TemplatedProperty carry their type as text, while any other PropertyInfo has its type resolved
 * through known-type rules, collection, array and dictionary checks, and the interface source.
 * Each path fills a PropertyDefinition with flags, group and decorators taken from the owning
 * ItemSink's resolution, renders it with the declaration formatter, and puts the member sizer's
 * text for the owner type in front of every non-empty rendered line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Annotations;
using App.Extensions;
using App.Files;
using Builders;

namespace App.PropertyTracking
{
    internal class TypeDescriptorFactory : IDescriptorFactory
    {
        private readonly IMemberSizer memberSizer;
        private readonly IPropertyNameResolver propertyNameResolver;
        private readonly IPropertyFilter propertyFilter;
        private readonly ITypeNameMapper typeNameMapper;
        private readonly ILogSink logSink;
        private readonly IInterfaceSource interfaceSource;
        private readonly NameProviderBase nameProvider;
        private readonly IDeclarationFormatter declarationFormatter;
        private readonly Annotations.ILogger logger;
        private readonly IMemberFormatter memberFormatter;

        public TypeDescriptorFactory(
             IMemberSizer memberSizer
            , IPropertyNameResolver propertyNameResolver
            , IPropertyFilter propertyFilter
            , ITypeNameMapper typeNameMapper
            , ILogSink logSink
            , IInterfaceSource interfaceSource
            , NameProviderBase nameProvider
            , IDeclarationFormatter declarationFormatter
            , Annotations.ILogger logger
            , IMemberFormatter memberFormatter
            )
        {
            this.memberSizer = memberSizer;
            this.propertyNameResolver = propertyNameResolver;
            this.propertyFilter = propertyFilter;
            this.typeNameMapper = typeNameMapper;
            this.logSink = logSink;
            this.interfaceSource = interfaceSource;
            this.nameProvider = nameProvider;
            this.declarationFormatter = declarationFormatter;
            this.logger = logger;
            this.memberFormatter = memberFormatter;
        }

        public string FormatTypeName(Type type)
        {
            // This method is also handed to every PropertyDefinition as its TypeNameFormatter, so
            // the declaration formatter formats further types with the same mapper.
            return typeNameMapper.FormatType(type);
        }

        public string FormatPropertyType(Type type, PropertyInfo propInfo)
        {
            // Both special kinds are PropertyInfo instances, so they must be caught before the
            // general path; the definitions they build leave PropertyType null and take their type
            // text from the mapping itself.
            if (propInfo is NullableMapping nullableMapping)
                return FormatNullableMapping(type, nullableMapping);

            if (propInfo is TemplatedProperty templatedProperty)
                return FormatTemplatedProperty(type, templatedProperty);

            var definition = BuildPropertyDefinition(type, propInfo);

            var prefix = memberSizer.GetTypeName(type);

            var declaration = declarationFormatter.RenderPropertyDeclaration(definition);

            // The prefix is applied after rendering, line by line, so every non-empty line of a
            // multi-line declaration gets the same lead text.
            return PrefixLines(declaration, prefix);
        }

        private PropertyDefinition BuildPropertyDefinition(Type type, PropertyInfo propInfo)
        {
            // The resolved name is computed first because the nullability check below reads it.
            var propertyName = propertyNameResolver.GetPropertyName(type, propInfo);

            var propertyType = propInfo.PropertyType;

            var isInterface = IsInterfaceType(type);

            var isInherited = false;

            // GetProperties returns public properties only. A property therefore counts as an
            // override when the direct base type exposes a public property of the same name,
            // whatever that property's type.
            if (type.BaseType != null && type.BaseType
                    .GetProperties()
                    .Any(pr => pr.Name == propInfo.Name))
                isInherited = true;

            var isOptional = false;
            GroupDefinition? group = null;
            List<string>? decorators = null;

            // Optionality comes from the PropertyMappings entry whose property compares equal to
            // propInfo and stays false when there is none. Group and decorators are looked up by
            // exact, case-sensitive property name.
            if (type is ItemSink sink && sink.Resolution != null)
            {
                var binding = sink.Resolution.PropertyMappings.FirstOrDefault(b => b.GetProperty() == propInfo);
                if (binding != null) isOptional = binding.GetIsOptional();

                group = FindGroup(sink.Resolution, propInfo.Name);
                decorators = FindDecorators(sink.Resolution, propInfo.Name);
            }

            // Nullability is read from the resolved name, not from the CLR type, so it depends on
            // the name resolver's output ending in a question mark.
            var isNullable = propertyName.EndsWith("?");

            // The filter's decision gates any initializer; it is passed into ResolveTypeName and
            // checked again for HasInitializer.
            var shouldInitialize = propertyFilter.IsPropertyIncluded(type, propInfo);

            var (typeName, initializerKind) = ResolveTypeName(type, propertyType, shouldInitialize, isNullable, isInterface);

            // A nullable property type counts as a known nullable only when the known-type rules
            // and the type filter would not require an initializer for it.
            var isNullableKnownType = App.Extensions.TypeExtensions.IsNullableType(propertyType) && !RequiresInitialization(propertyType);

            var isRelationship = false;
            var isRelationshipOptional = false;

            if (type is ItemSink relationshipSink && relationshipSink.Resolution != null)
            {
                // Unlike the group and decorator lookups, this name match ignores case, so a
                // config named userid matches property UserId.
                var relationship = relationshipSink.Resolution.RelationshipConfigs
                    .FirstOrDefault(r => r.Name.Equals(propInfo.Name, StringComparison.OrdinalIgnoreCase));

                isRelationship = relationship != null;
                isRelationshipOptional = relationship != null && relationship.IsOptional;
            }

            // IsOptional joins four sources with non-short-circuit |, so any one of them makes the
            // property optional. Every non-None kind from ResolveTypeName already requires the
            // same three conditions, so HasInitializer is true exactly when a kind other than None
            // was chosen.
            return new PropertyDefinition()
            {
                PropertyName = propertyName
                , TypeName = typeName
                , IsOptional = isOptional | isNullable | isNullableKnownType | isRelationshipOptional
                , IsOverride = isInherited
                , IsInterface = isInterface
                , HasInitializer = shouldInitialize && !isNullable && !isInterface && initializerKind != InitializerKind.None
                , InitializerKind = initializerKind
                , IsNullableKnownType = isNullableKnownType
                , TypeNameFormatter = FormatTypeName
                , PropertyType = propertyType
                , OwnerType = type
                , Group = group
                , Decorators = decorators
                , IsRelationship = isRelationship
            };
        }

        /// <summary>
        /// Returns the type text and initializer kind from the first rule that matches, in this
        /// order: known types, generic collections, arrays, Dictionary or IDictionary, types
        /// registered in the interface source, then anything else. Every non-None kind needs
        /// canInitialize. For example, an int[] property that no earlier rule claims, on an
        /// included non-interface owner with a name not ending in ?, yields the mapped name and
        /// EmptyArray. The same property on an interface owner yields None.
        /// </summary>
        private (string, InitializerKind) ResolveTypeName(Type ownerType, Type propertyType, bool shouldInitialize, bool isNullable, bool isInterface)
        {
            // The name provider must also implement IKnownTypeRules; otherwise the cast throws
            // InvalidCastException.
            var rules = (IKnownTypeRules)nameProvider;

            var isKnownType = rules.IsKnownType(propertyType);

            var canInitialize = shouldInitialize && !isNullable && !isInterface;

            if (isKnownType)
            {
                var knownTypeName = rules.GetTypeName(propertyType);
                // A known type gets an empty-object initializer only when the rules say it needs
                // one and the filter includes that type.
                var requiresInitialization = rules.RequiresInitialization(propertyType) && propertyFilter.IsTypeIncluded(propertyType);
                return (knownTypeName, canInitialize && requiresInitialization ? InitializerKind.EmptyObject : InitializerKind.None);
            }

            if (App.Extensions.TypeExtensions.IsGenericCollection(propertyType))
            {
                return (typeNameMapper.FormatType(propertyType), canInitialize ? InitializerKind.EmptyArray : InitializerKind.None);
            }

            if (propertyType.IsArray && propertyType.GetElementType() != null)
            {
                return (typeNameMapper.FormatType(propertyType), canInitialize ? InitializerKind.EmptyArray : InitializerKind.None);
            }

            if (propertyType.IsGenericType)
            {
                if (propertyType.GetGenericTypeDefinition() == typeof(Dictionary<,>)
                    || propertyType.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                {
                    return (typeNameMapper.FormatType(propertyType), canInitialize ? InitializerKind.EmptyDictionary : InitializerKind.None);
                }
            }

            // Generic types are looked up by their open definition, so a property of type
            // Wrapper<int> matches a registered Wrapper<>.
            if (interfaceSource.ResolvedTypes.Contains(propertyType.IsGenericType ? propertyType.GetGenericTypeDefinition() : propertyType))
            {
                // A registered generic type that is nullable is emitted as its first type
                // argument, with no initializer.
                if (App.Extensions.TypeExtensions.IsNullableType(propertyType) && propertyType.IsGenericType)
                {
                    var innerType = propertyType.GenericTypeArguments.First();
                    return (typeNameMapper.FormatType(innerType), InitializerKind.None);
                }

                var mappedName = typeNameMapper.FormatType(propertyType);

                // Registered enums never get an initializer, even when initialization is allowed.
                if (propertyType.IsEnum)
                {
                    return (mappedName, InitializerKind.None);
                }

                return (mappedName, canInitialize ? InitializerKind.EmptyObject : InitializerKind.None);
            }

            var typeName = typeNameMapper.FormatType(propertyType);

            return (typeName, canInitialize ? InitializerKind.EmptyObject : InitializerKind.None);
        }

        private bool RequiresInitialization(Type type)
        {
            var rules = (IKnownTypeRules)nameProvider;

            // This is the same three-part test used in the known-type branch of ResolveTypeName,
            // here used to decide IsNullableKnownType.
            return rules.IsKnownType(type) && rules.RequiresInitialization(type) && propertyFilter.IsTypeIncluded(type);
        }

        /// <summary>
        /// A Type whose IsInterface throws NotSupportedException is treated as not an interface,
        /// which leaves initializers possible for its properties.
        /// </summary>
        private static bool IsInterfaceType(Type type)
        {
            try
            {
                return type.IsInterface;
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }

        private string FormatNullableMapping(Type type, NullableMapping mapping)
        {
            // This path builds a definition whose type text is the mapping's TypeName as given;
            // optionality comes from the ColumnMappings entry that compares equal to this mapping.
            var propertyName = propertyNameResolver.GetPropertyName(type, mapping);

            var prefix = memberSizer.GetTypeName(type);

            var isInterface = IsInterfaceType(type);

            var isOptional = false;
            GroupDefinition? group = null;
            List<string>? decorators = null;

            if (type is ItemSink sink && sink.Resolution != null)
            {
                var entry = sink.Resolution.ColumnMappings.FirstOrDefault(c => c.GetProperty() == mapping);
                if (entry != null) isOptional = entry.GetIsOptional();

                group = FindGroup(sink.Resolution, mapping.Name);
                decorators = FindDecorators(sink.Resolution, mapping.Name);
            }

            // A null HasDefault counts as no default.
            var hasDefault = mapping.HasDefault.GetValueOrDefault();

            var initializerKind = InitializerKind.None;
            string? initializerValue = null;

            // Interface owners never get initializers. When UseTypeNameInitializers is set, the
            // type name itself becomes the custom initializer value. Otherwise the declaration
            // formatter classifies the type name into a kind, and no value is passed.
            if (hasDefault && !isInterface)
            {
                if (logger.UseTypeNameInitializers())
                {
                    initializerKind = InitializerKind.CustomValue;
                    initializerValue = mapping.TypeName;
                }
                else
                {
                    initializerKind = declarationFormatter.ClassifyInitializer(mapping.TypeName);
                }
            }

            var definition = new PropertyDefinition()
            {
                PropertyName = propertyName
                , TypeName = mapping.TypeName
                , IsOptional = isOptional
                , IsInterface = isInterface
                , HasInitializer = hasDefault && !isInterface
                , InitializerKind = initializerKind
                , InitializerValue = initializerValue
                , TypeNameFormatter = FormatTypeName
                , PropertyType = null
                , OwnerType = type
                , Group = group
                , Decorators = decorators
            };

            var declaration = declarationFormatter.RenderPropertyDeclaration(definition);

            return PrefixLines(declaration, prefix);
        }

        private string FormatTemplatedProperty(Type type, TemplatedProperty property)
        {
            // This path mirrors FormatNullableMapping, with two differences: optionality comes
            // from TableMappings, and the type text is the template with each item's name
            // substituted. The items are also passed on as TemplateItems.
            var propertyName = propertyNameResolver.GetPropertyName(type, property);

            var prefix = memberSizer.GetTypeName(type);

            var isInterface = IsInterfaceType(type);

            var isOptional = false;
            GroupDefinition? group = null;
            List<string>? decorators = null;

            if (type is ItemSink sink && sink.Resolution != null)
            {
                var entry = sink.Resolution.TableMappings.FirstOrDefault(t => t.GetProperty() == property);
                if (entry != null) isOptional = entry.GetIsOptional();

                group = FindGroup(sink.Resolution, property.Name);
                decorators = FindDecorators(sink.Resolution, property.Name);
            }

            var typeName = ApplyTemplate(property.Template, property.Items);

            var hasDefault = property.HasDefault.GetValueOrDefault();

            var initializerKind = InitializerKind.None;

            if (hasDefault && !isInterface)
            {
                // The initializer is classified from the expanded type text, not from the raw
                // template.
                initializerKind = declarationFormatter.ClassifyInitializer(typeName);
            }

            var definition = new PropertyDefinition()
            {
                PropertyName = propertyName
                , TypeName = typeName
                , IsOptional = isOptional
                , IsInterface = isInterface
                , HasInitializer = hasDefault && !isInterface
                , InitializerKind = initializerKind
                , TypeNameFormatter = FormatTypeName
                , PropertyType = null
                , OwnerType = type
                , Group = group
                , Decorators = decorators
                , TemplateItems = property.Items
            };

            var declaration = declarationFormatter.RenderPropertyDeclaration(definition);

            return PrefixLines(declaration, prefix);
        }

        private static string PrefixLines(string text, string prefix)
        {
            // Empty or single-line text just gets the prefix in front, so empty input returns the
            // prefix alone. Multi-line text has every non-empty line prefixed and its breaks
            // normalised to LF. For example, a CRLF CRLF b with prefix > becomes >a LF LF >b,
            // where the blank line stays unprefixed.
            if (string.IsNullOrEmpty(text))
            {
                return prefix + text;
            }

            if (!text.Contains("\n") && !text.Contains("\r"))
            {
                return prefix + text;
            }

            // \r\n is listed first so that a CRLF pair splits as one break instead of leaving an
            // empty piece between CR and LF.
            var lines = text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);

            return string.Join("\n", lines.Select(line => !string.IsNullOrEmpty(line) ? prefix + line : line));
        }

        private string ApplyTemplate(string template, List<ItemInfo> items)
        {
            // Each item's name is replaced in turn with ordinal, case-sensitive replacement that
            // hits every occurrence, even inside longer words. Later items also see text inserted
            // by earlier ones. For example, template T[] with one item named T whose TargetType
            // maps to X gives X[]. An item that is neither a file set nor has a target type
            // becomes any.
            var result = template;

            foreach (var item in items)
            {
                string replacement;

                if (item is FileSet fileSet)
                {
                    replacement = fileSet.GetName();
                }
                else if (item.TargetType != null)
                {
                    replacement = typeNameMapper.FormatType(item.TargetType);
                }
                else
                {
                    replacement = "any";
                }

                result = result.Replace(item.Name, replacement);
            }

            return result;
        }

        private GroupDefinition? FindGroup(ItemResolution resolution, string propertyName)
        {
            // Returns null when no KeyConfigs entry has exactly this property name. Otherwise the
            // comment text becomes the group name and, after template references are substituted,
            // the description.
            var entry = resolution.KeyConfigs.FirstOrDefault(k => k.GetPropertyName() == propertyName);

            if (entry == null)
            {
                return null;
            }

            var group = new GroupDefinition()
            {
                GroupName = entry.GetCommentText(),
                Registrations = entry.TemplateReferences
            };

            if (entry.TemplateReferences != null && entry.TemplateReferences.Any())
            {
                group.Description = ApplyDescription(entry.GetCommentText(), entry.TemplateReferences);
            }
            else
            {
                group.Description = entry.GetCommentText();
            }

            return group;
        }

        private List<string>? FindDecorators(ItemResolution resolution, string propertyName)
        {
            var entry = resolution.IndexConfigs.FirstOrDefault(d => d.GetPropertyName() == propertyName);

            // Returns null rather than an empty list when there is no entry or it has no
            // decorators. Otherwise each decorator is rendered by the member formatter with both
            // flags passed as false.
            if (entry == null || !entry.GetDecorators().Any())
            {
                return null;
            }

            var decorators = new List<string>();

            foreach (var decorator in entry.GetDecorators())
            {
                var code = memberFormatter.FormatSignature(decorator, false, false);
                decorators.Add(code);
            }

            return decorators;
        }

        private string ApplyDescription(string text, List<ItemInfo> items)
        {
            // This works like ApplyTemplate, with two differences: a ValueRegistration without a
            // TargetType is replaced by the string its Factory returns, and anything else becomes
            // unknown. The TargetType check runs first, so a registration that has a target type
            // is replaced by the formatted type name.
            var result = text;

            foreach (var item in items)
            {
                string replacement;

                if (item is FileSet fileSet)
                {
                    replacement = fileSet.GetName();
                }
                else if (item.TargetType != null)
                {
                    replacement = typeNameMapper.FormatType(item.TargetType);
                }
                else if (item is ValueRegistration registration)
                {
                    replacement = registration.Factory();
                }
                else
                {
                    replacement = "unknown";
                }

                result = result.Replace(item.Name, replacement);
            }

            return result;
        }
    }
}
