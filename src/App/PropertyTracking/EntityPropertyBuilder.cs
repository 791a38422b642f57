/*
 * Records property declarations for one model into the shared ItemResolution context so that later
 * stages can read them. Each overload turns its arguments into a PropertyInfo-derived object and
 * appends a binding to one of the context's lists. It may also append a PropertyRule for
 * optionality, a CommentEntry or a DecoratorEntry. The ITypeReference, list and dictionary
 * overloads reduce their arguments to a CLR Type and delegate to the Type-based AddMember, while
 * the string and template overloads write to ColumnMappings and TableMappings instead of
 * PropertyMappings. Every add method returns the same builder, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Extensions;
using Builders;
using Configuration;

namespace App.PropertyTracking
{
    /// <summary>
    /// Keeps no state of its own beyond the context, so several builders over the same
    /// ItemResolution write into the same collections.
    /// </summary>
    internal class EntityPropertyBuilder : ISchemaWriter
    {
        /// <summary>
        /// Every entry produced by this class is added to a collection on this object, and the
        /// builder never reads those collections back.
        /// </summary>
        protected readonly ItemResolution context;

        public EntityPropertyBuilder(ItemResolution modelTemplateOutput)
        {
            context = modelTemplateOutput;
        }

        public ISchemaWriter AddMember(
            Type type,
            string propertyName,
            bool? isOptional = null,
            bool isRequired = false,
            Action<CommentBuilder>? configureComment = null,
            Action<IPropertyMetadata>? configureDecorators = null)
        {
            // Looks for a parent whose Relationship is equivalent to the requested type and, if
            // one is found, uses that parent's Relationship as the origin type. With no match,
            // SingleOrDefault yields null and the requested type is used as given. With two or
            // more matches, SingleOrDefault throws InvalidOperationException.
            var propertyOriginType = context.GetParents()
                .SingleOrDefault(p => App.Extensions.TypeExtensions.IsEquivalentTo(p.Relationship, type))?.Relationship
                ?? type;

            // The accessor ties the property to the model being built (context.Relationship),
            // gives it the resolved origin type as its type, and names it propertyName.
            PropertyInfo propertyInfo = new PropertyAccessor(context.Relationship, propertyOriginType, propertyName);
            context.PropertyMappings.Add(new PropertyBinding(propertyInfo, isRequired));

            // A null isOptional adds no rule at all. true maps to PropertyMode.Optional and false
            // maps to PropertyMode.Manual.
            if (isOptional.HasValue)
            {
                PropertyMode decoratorOption = isOptional.GetValueOrDefault() ? PropertyMode.Optional : PropertyMode.Manual;
                var propertyDecorator = new PropertyRule(propertyInfo, decoratorOption);
                context.InitializePropertyConfigs.Add(propertyDecorator);
            }

            // The comment and decorator entries are keyed by the property name only, not by
            // propertyInfo. If either callback throws or fails validation, the binding above has
            // already been added.
            if (configureComment is not null)
            {
                HasProperty(propertyName, configureComment);
            }

            if (configureDecorators is not null)
            {
                HasProperty(propertyName, configureDecorators);
            }

            return this;
        }


        /// <summary>
        /// Resolves the origin type the same way AddMember does, but the binding is always marked
        /// not required and a rule with the caller's mode is always added.
        /// </summary>
        public ISchemaWriter AddMappedProperty(
            Type type,
            string propertyName,
            PropertyMode decoratorOptions)
        {
            var propertyOriginType = context.GetParents()
                .SingleOrDefault(p => App.Extensions.TypeExtensions.IsEquivalentTo(p.Relationship, type))?.Relationship
                ?? type;

            PropertyInfo propertyInfo = new PropertyAccessor(context.Relationship, propertyOriginType, propertyName);
            context.PropertyMappings.Add(new PropertyBinding(propertyInfo, false));
            context.InitializePropertyConfigs.Add(new PropertyRule(propertyInfo, decoratorOptions));

            return this;
        }

        public ISchemaWriter AddMember(
            ITypeReference model,
            string propertyName,
            bool? isOptional = null,
            bool isRequired = false,
            Action<CommentBuilder>? configureComment = null,
            Action<IPropertyMetadata>? configureDecorators = null)
        {
            // The cast throws InvalidCastException when the reference is not a RecordWrapper.
            // Otherwise the wrapped source's Relationship is used as the property type.
            var modelOptions = ((RecordWrapper)model).Source;
            return AddMember(modelOptions.Relationship, propertyName, isOptional, isRequired, configureComment, configureDecorators);
        }

        public ISchemaWriter AddEntityMappedProperty(
            ITypeReference model,
            string propertyName,
            PropertyMode decoratorOptions)
        {
            var modelOptions = ((RecordWrapper)model).Source;
            return AddMappedProperty(modelOptions.Relationship, propertyName, decoratorOptions);
        }

        public ISchemaWriter AddMemberVariant(
            Type type,
            string propertyName,
            bool? isOptional = null,
            bool isRequired = false,
            Action<CommentBuilder>? configureComment = null,
            Action<IPropertyMetadata>? configureDecorators = null)
        {
            // Wraps the element type in a list, so an element type of int records the property as
            // List<int>, and then adds it through the Type-based AddMember.
            var listType = typeof(List<>).MakeGenericType(type);
            AddMember(listType, propertyName, isOptional, isRequired, configureComment, configureDecorators);
            return this;
        }

        public ISchemaWriter AddMember(
            Type keyType,
            Type valueType,
            string propertyName,
            bool? isOptional = null,
            bool isRequired = false,
            Action<CommentBuilder>? configureComment = null,
            Action<IPropertyMetadata>? configureDecorators = null)
        {
            // Builds the closed dictionary type, so a string key with int values records the
            // property as Dictionary<string, int>.
            var dictType = typeof(Dictionary<,>).MakeGenericType(keyType, valueType);
            AddMember(dictType, propertyName, isOptional, isRequired, configureComment, configureDecorators);
            return this;
        }

        public ISchemaWriter AddMemberVariant(
            ITypeReference typeModel,
            string propertyName,
            bool? isOptional = null,
            bool isRequired = false,
            Action<CommentBuilder>? configureComment = null,
            Action<IPropertyMetadata>? configureDecorators = null)
        {
            // Unwraps the element model to its Relationship and reuses the list overload, so the
            // recorded type is List<Relationship>.
            AddMemberVariant(((RecordWrapper)typeModel).Source.Relationship, propertyName, isOptional, isRequired,
                configureComment, configureDecorators);
            return this;
        }

        public ISchemaWriter AddMember(
            ITypeReference keyType,
            ITypeReference valueType,
            string propertyName,
            bool? isOptional = null,
            bool isRequired = false,
            Action<CommentBuilder>? configureComment = null,
            Action<IPropertyMetadata>? configureDecorators = null)
        {
            // Unwraps both models and reuses the Type-based dictionary overload.
            AddMember(((RecordWrapper)keyType).Source.Relationship,
                ((RecordWrapper)valueType).Source.Relationship,
                propertyName, isOptional, isRequired, configureComment, configureDecorators);
            return this;
        }

        public ISchemaWriter AddMember(
            Type keyType,
            ITypeReference valueType,
            string propertyName,
            bool? isOptional = null,
            bool isRequired = false,
            Action<CommentBuilder>? configureComment = null,
            Action<IPropertyMetadata>? configureDecorators = null)
        {
            // Only the value side is unwrapped, because the key is already a Type.
            AddMember(keyType, ((RecordWrapper)valueType).Source.Relationship, propertyName, isOptional,
                isRequired, configureComment: configureComment, configureDecorators: configureDecorators);
            return this;
        }

        public ISchemaWriter AddMember(
            string type,
            string name,
            bool? isOptional = null,
            bool isRequired = false,
            Action<CommentBuilder>? configureComment = null,
            Action<IPropertyMetadata>? configureDecorators = null)
        {
            // A type given by name skips the parent lookup. Unlike the Type-based path,
            // NullableMapping receives isOptional itself, and the entry goes to ColumnMappings
            // together with the type string.
            PropertyInfo propertyInfo = new NullableMapping(context.Relationship, name, type, isOptional);
            context.ColumnMappings.Add(new NamedPropertyEntry(propertyInfo, type, isRequired));

            if (isOptional.HasValue)
            {
                PropertyMode decoratorOption = isOptional.GetValueOrDefault() ? PropertyMode.Optional : PropertyMode.Manual;
                context.InitializePropertyConfigs.Add(new PropertyRule(propertyInfo, decoratorOption));
            }

            if (configureComment is not null)
            {
                HasProperty(name, configureComment);
            }

            if (configureDecorators is not null)
            {
                HasProperty(name, configureDecorators);
            }

            return this;
        }

        public ISchemaWriter AddMember(
            string name,
            string typeTemplate,
            Action<IValueWriter> configure,
            bool? isOptional = null,
            bool isRequired = false,
            Action<CommentBuilder>? configureComment = null,
            Action<IPropertyMetadata>? configureDecorators = null)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("Property name cannot be null or empty", "propertyName");
            if (string.IsNullOrWhiteSpace(typeTemplate)) throw new ArgumentException("Type template cannot be null or empty", nameof(typeTemplate));
            if (configure is null) throw new ArgumentNullException(nameof(configure));

            // The callback registers placeholders on a fresh registry, which is discarded once its
            // placeholders have been read.
            var propertyOptions = new PlaceholderRegistry();
            configure(propertyOptions);

            // Keeps only the placeholders whose name occurs in the template as a case-sensitive
            // substring. For example, with TKey and TValue registered and the template Map<TKey>,
            // only TKey survives.
            var templateParameters = propertyOptions.Placeholders()
                .Where(p => typeTemplate.IndexOf(p.Name, StringComparison.Ordinal) >= 0)
                .ToList();

            // The filtered placeholders are passed both to the property and to the TableMappings
            // entry, so the two agree on the template's parameters.
            PropertyInfo propertyInfo = new TemplatedProperty(context.Relationship, name, typeTemplate, templateParameters, isOptional);
            context.TableMappings.Add(new TemplatedPropertyEntry(propertyInfo, typeTemplate, templateParameters, isRequired));

            if (isOptional.HasValue)
            {
                context.InitializePropertyConfigs.Add(new PropertyRule(propertyInfo,
                    isOptional.GetValueOrDefault() ? PropertyMode.Optional : PropertyMode.Manual));
            }

            if (configureComment is not null)
            {
                HasProperty(name, configureComment);
            }

            if (configureDecorators is not null)
            {
                HasProperty(name, configureDecorators);
            }

            return this;
        }

        /// <summary>
        /// Builds a comment through a TemplateBuilder used as a CommentBuilder and stores it in
        /// KeyConfigs under the property name. It throws when the callback leaves the text blank.
        /// </summary>
        private void HasProperty(string propertyName, Action<CommentBuilder> configure)
        {
            if (string.IsNullOrWhiteSpace(propertyName)) throw new ArgumentException("Property name cannot be null or empty", nameof(propertyName));
            if (configure is null) throw new ArgumentNullException(nameof(configure));

            var propertyComment = new TemplateBuilder();
            configure(propertyComment);

            if (string.IsNullOrWhiteSpace(propertyComment.CommentText))
            {
                throw new InvalidOperationException($"Comment text must be set using WithText() for property '{propertyName}'");
            }

            var commentText = propertyComment.CommentText;
            // Keeps only the placeholders whose name appears in the comment text, using the same
            // ordinal substring test as the template overload.
            var templateParameters = propertyComment.GetPlaceholders()
                .Where(p => commentText.IndexOf(p.Name, StringComparison.Ordinal) >= 0)
                .ToList();

            // An empty placeholder list is stored as null rather than as an empty list.
            context.KeyConfigs.Add(new CommentEntry(propertyName, commentText,
                templateParameters.Any() ? templateParameters : null));
        }

        /// <summary>
        /// Collects decorators for the named property and stores them in IndexConfigs as a list.
        /// </summary>
        private void HasProperty(string propertyName, Action<IPropertyMetadata> configure)
        {
            if (string.IsNullOrWhiteSpace(propertyName)) throw new ArgumentException("Property name cannot be null or empty", nameof(propertyName));
            if (configure is null) throw new ArgumentNullException(nameof(configure));

            var propertyDecorators = new TemplateList();
            configure(propertyDecorators);

            // A callback that adds no decorators is silently ignored, unlike an empty comment,
            // which throws.
            if (!propertyDecorators.GetDecorators().Any())
            {
                return;
            }

            context.IndexConfigs.Add(new DecoratorEntry(propertyName,
                propertyDecorators.GetDecorators().ToList()));
        }
    }
}
