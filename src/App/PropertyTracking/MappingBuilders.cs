/*
 * Builds code-generation configuration through fluent builders that write into a shared
 * ItemResolution options object. PlaceholderRegistry collects placeholder registrations in call
 * order, choosing the entry kind from the argument it receives. MappingBuilder and
 * TypedMappingBuilder<T> forward member and relation calls to EntityPropertyBuilder, and record
 * property renames and rules on its context. BuilderBase<T> and its subclasses give each option a
 * Configure method: the method makes a sub-builder over the same options, runs the callback, and
 * returns Owner so calls can chain. All builders made from one ItemResolution share it, so
 * whatever a nested builder sets is visible to the outer one.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Annotations;
using App.CodegenRules;
using App.Extensions;
using App.Files;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using App.PropertyTracking;
using Builders;
using Configuration;

namespace App.PropertyTracking
{
    /// <summary>
    /// Every AddPlaceholder overload validates its arguments, appends exactly one entry, and
    /// returns this for chaining. Names are not checked for duplicates, so adding the same
    /// placeholder twice stores two entries.
    /// </summary>
    internal class PlaceholderRegistry : IValueWriter
    {
        /// <summary>
        /// Keeps entries in registration order and is the class's only state.
        /// </summary>
        private readonly List<ItemInfo> _placeholders = new List<ItemInfo>();

        /// <summary>
        /// Returns the list itself rather than a copy, so entries added later appear when the
        /// sequence is enumerated again.
        /// </summary>
        public IEnumerable<ItemInfo> Placeholders() => _placeholders;

        public IValueWriter AddPlaceholder(string placeholder, ITypeReference type)
        {
            // Forwards with no post-resolution callback.
            return AddPlaceholder(placeholder, type, null);
        }

        /// <summary>
        /// Checks the cases in a fixed order: ExtensionResult, then RecordWrapper, then the
        /// IsTypeReference metadata flag, then the IsUnionType flag. The first match appends its
        /// entry and returns; if none matches, the method throws.
        /// </summary>
        public IValueWriter AddPlaceholder(string placeholder, ITypeReference type, Action<string> postResolutionCallback)
        {
            // Whitespace-only names such as " " are rejected as well as null and empty.
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                throw new ArgumentException("Placeholder cannot be null or empty", nameof(placeholder));
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (type is ExtensionResult extensionResult)
            {
                _placeholders.Add(new ItemInfo(placeholder, extensionResult, postResolutionCallback));
                return this;
            }

            if (type is RecordWrapper wrapper)
            {
                // The wrapper's Source.Relationship is cast to Type, so the entry has the same
                // shape the Type overload would produce.
                ItemSink sink = wrapper.Source.Relationship;
                _placeholders.Add(new ItemInfo(placeholder, (Type)sink, postResolutionCallback));
                return this;
            }

            // Only the presence of the IsTypeReference key matters, not its value. The branch also
            // needs a string TypeName. For example, metadata {IsTypeReference, TypeName = "Order"}
            // gives FileSet(placeholder, "Order", no files). If TypeName is absent or not a
            // string, control falls through to the union check.
            if ((type.Metadata?.ContainsKey("IsTypeReference") ?? false)
                && type.Metadata.TryGetValue("TypeName", out var referenceName)
                && referenceName is string referenceTypeName)
            {
                // FileSet entries take no callback, so a postResolutionCallback passed with this
                // kind of type is not stored.
                _placeholders.Add(new FileSet(placeholder, referenceTypeName, Array.Empty<TypeDescriptor>()));
                return this;
            }

            // Has the same shape as the type-reference check. Because that check runs first,
            // metadata carrying both flags is handled there.
            if ((type.Metadata?.ContainsKey("IsUnionType") ?? false)
                && type.Metadata.TryGetValue("TypeName", out var unionName)
                && unionName is string unionTypeName)
            {
                _placeholders.Add(new FileSet(placeholder, unionTypeName, Array.Empty<TypeDescriptor>()));
                return this;
            }

            // The message names the runtime class of the argument that matched none of the
            // branches.
            throw new ArgumentException("Unknown IType implementation: " + type.GetType().Name, nameof(type));
        }

        public IValueWriter AddPlaceholder(string placeholder, ExtensionResult templateType)
        {
            return AddPlaceholder(placeholder, templateType, null);
        }

        /// <summary>
        /// Skips the kind dispatch and always stores an ItemInfo for the template type.
        /// </summary>
        public IValueWriter AddPlaceholder(string placeholder, ExtensionResult templateType, Action<string> postResolutionCallback)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                throw new ArgumentException("Placeholder cannot be null or empty", nameof(placeholder));
            }
            if (templateType == null)
            {
                throw new ArgumentNullException(nameof(templateType));
            }

            _placeholders.Add(new ItemInfo(placeholder, templateType, postResolutionCallback));
            return this;
        }

        public IValueWriter AddPlaceholder(string placeholder, Type type)
        {
            return AddPlaceholder(placeholder, type, null);
        }

        public IValueWriter AddPlaceholder(string placeholder, Type type, Action<string> postResolutionCallback)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                throw new ArgumentException("Placeholder cannot be null or empty", nameof(placeholder));
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            _placeholders.Add(new ItemInfo(placeholder, type, postResolutionCallback));
            return this;
        }

        /// <summary>
        /// customFiles is passed to FileSet as given. Calling with no extra arguments gives an
        /// empty array.
        /// </summary>
        public IValueWriter AddPlaceholder(string placeholder, string typeName, params TypeDescriptor[] customFiles)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                throw new ArgumentException("Placeholder cannot be null or empty", nameof(placeholder));
            }
            if (string.IsNullOrWhiteSpace(typeName))
            {
                throw new ArgumentException("Type name cannot be null or empty", nameof(typeName));
            }

            _placeholders.Add(new FileSet(placeholder, typeName, customFiles));
            return this;
        }

        /// <summary>
        /// The factory is only stored here; this method does not call it.
        /// </summary>
        public IValueWriter AddPlaceholder(string placeholder, Func<string> valueFactory)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                throw new ArgumentException("Placeholder cannot be null or empty", nameof(placeholder));
            }
            if (valueFactory == null)
            {
                throw new ArgumentNullException(nameof(valueFactory));
            }

            _placeholders.Add(new ValueRegistration(placeholder, valueFactory));
            return this;
        }
    }
}

namespace App.CodegenRules
{
    /// <summary>
    /// Each method calls the matching EntityPropertyBuilder member and returns this as
    /// IEntityMapper so calls chain. The three Alias overloads look up a property by name on
    /// context.Relationship and record a rename, an inclusion, or a required rule.
    /// </summary>
    internal class MappingBuilder : EntityPropertyBuilder, IEntityMapper
    {
        public MappingBuilder(ItemResolution options) : base(options)
        {
        }

        /// <summary>
        /// Declared with new so the fluent return type is IEntityMapper. A call made through a
        /// reference typed as EntityPropertyBuilder reaches the base method instead.
        /// </summary>
        public new IEntityMapper AddMember(Type type, string name, bool? isOptional = null, bool isReadOnly = false, Action<CommentBuilder> configureComment = null, Action<IPropertyMetadata> configureDecorators = null)
        {
            base.AddMember(type, name, isOptional, isReadOnly, configureComment, configureDecorators);
            return this;
        }

        public new IEntityMapper AddMember(ITypeReference type, string name, bool? isOptional = null, bool isReadOnly = false, Action<CommentBuilder> configureComment = null, Action<IPropertyMetadata> configureDecorators = null)
        {
            base.AddMember(type, name, isOptional, isReadOnly, configureComment, configureDecorators);
            return this;
        }

        /// <summary>
        /// Maps to AddMemberVariant rather than AddMember, so an override goes through a different
        /// base path than a plain member.
        /// </summary>
        public IEntityMapper OverrideMember(Type type, string name, bool? isOptional = null, bool isReadOnly = false, Action<CommentBuilder> configureComment = null, Action<IPropertyMetadata> configureDecorators = null)
        {
            base.AddMemberVariant(type, name, isOptional, isReadOnly, configureComment, configureDecorators);
            return this;
        }

        /// <summary>
        /// Forwards a source and target type pair to the two-type AddMember overload.
        /// </summary>
        public IEntityMapper MapRelation(Type sourceType, Type targetType, string name, bool? isOptional = null, bool isReadOnly = false, Action<CommentBuilder> configureComment = null, Action<IPropertyMetadata> configureDecorators = null)
        {
            base.AddMember(sourceType, targetType, name, isOptional, isReadOnly, configureComment, configureDecorators);
            return this;
        }

        public IEntityMapper OverrideMember(ITypeReference type, string name, bool? isOptional = null, bool isReadOnly = false, Action<CommentBuilder> configureComment = null, Action<IPropertyMetadata> configureDecorators = null)
        {
            base.AddMemberVariant(type, name, isOptional, isReadOnly, configureComment, configureDecorators);
            return this;
        }

        public IEntityMapper MapRelation(ITypeReference sourceType, ITypeReference targetType, string name, bool? isOptional = null, bool isReadOnly = false, Action<CommentBuilder> configureComment = null, Action<IPropertyMetadata> configureDecorators = null)
        {
            base.AddMember(sourceType, targetType, name, isOptional, isReadOnly, configureComment, configureDecorators);
            return this;
        }

        public IEntityMapper MapRelation(Type sourceType, ITypeReference targetType, string name, bool? isOptional = null, bool isReadOnly = false, Action<CommentBuilder> configureComment = null, Action<IPropertyMetadata> configureDecorators = null)
        {
            base.AddMember(sourceType, targetType, name, isOptional, isReadOnly, configureComment, configureDecorators);
            return this;
        }

        public IEntityMapper MapRelation(string typeName, string name, bool? isOptional = null, bool isReadOnly = false, Action<CommentBuilder> configureComment = null, Action<IPropertyMetadata> configureDecorators = null)
        {
            base.AddMember(typeName, name, isOptional, isReadOnly, configureComment, configureDecorators);
            return this;
        }

        /// <summary>
        /// The configureValue callback is passed on unchanged to the base method, which decides
        /// when it runs.
        /// </summary>
        public IEntityMapper MapRelation(string typeName, string name, Action<IValueWriter> configureValue, bool? isOptional = null, bool isReadOnly = false, Action<CommentBuilder> configureComment = null, Action<IPropertyMetadata> configureDecorators = null)
        {
            base.AddMember(typeName, name, configureValue, isOptional, isReadOnly, configureComment, configureDecorators);
            return this;
        }

        /// <summary>
        /// Adds a ReplacePropertyNameConfiguration pairing the property found by name with its new
        /// name.
        /// </summary>
        public IEntityMapper Alias(string propertyName, string alias)
        {
            PropertyInfo property = context.Relationship.GetProperty(propertyName);
            context.ReplacePropertyNameConfigs.Add(new ReplacePropertyNameConfiguration(property, alias));
            return this;
        }

        public IEntityMapper Alias(string propertyName)
        {
            PropertyInfo property = context.Relationship.GetProperty(propertyName);
            // Adds the property to the collection returned by GetPropertyInfos rather than to a
            // rename or rule list.
            context.GetPropertyInfos().Add(property);
            return this;
        }

        public IEntityMapper Alias(string propertyName, bool required)
        {
            PropertyInfo property = context.Relationship.GetProperty(propertyName);
            // true becomes PropertyMode.Required and false becomes PropertyMode.None.
            context.InitializePropertyConfigs.Add(new PropertyRule(property, required ? PropertyMode.Required : PropertyMode.None));
            return this;
        }
    }
}

namespace Configuration
{
    /// <summary>
    /// Exposes ITypedEntityMapper&lt;T&gt; on top of MappingBuilder. Alias(Type…) forwards to
    /// AddMember and MapRelation(Type…) to OverrideMember. The string-property overloads reuse
    /// MappingBuilder.Alias. The lambda overloads resolve a PropertyInfo with GetPropertyInfo.
    /// Every forwarding call passes isReadOnly false and no decorator configuration.
    /// </summary>
    internal class TypedMappingBuilder<T> : MappingBuilder, ITypedEntityMapper<T>, IEntityMapper
    {
        public TypedMappingBuilder(ItemResolution options) : base(options)
        {
        }

        public ITypedEntityMapper<T> Alias(Type type, string name, bool? isOptional = null, Action<CommentBuilder> configureComment = null)
        {
            AddMember(type, name, isOptional, false, configureComment, null);
            return this;
        }

        public ITypedEntityMapper<T> Alias(ITypeReference type, string name, bool? isOptional = null, Action<CommentBuilder> configureComment = null)
        {
            // The reference must be a RecordWrapper, or the cast throws InvalidCastException. Its
            // Source.Relationship is cast to Type and handled like the Type overload.
            return Alias((Type)((RecordWrapper)type).Source.Relationship, name, isOptional, configureComment);
        }

        public ITypedEntityMapper<T> MapRelation(string propertyName, string alias)
        {
            // base. is needed here. Without it, overload resolution would prefer this class's
            // Alias(string typeName, string name, …), which adds a member instead of recording a
            // rename.
            base.Alias(propertyName, alias);
            return this;
        }

        public ITypedEntityMapper<T> Alias(Expression<Func<T, object>> property, string alias)
        {
            // For x => x.Id with an int Id, the compiler boxes the value, so the body is
            // Convert(x.Id). GetPropertyInfo strips that before reading the member.
            PropertyInfo propertyInfo = GetPropertyInfo<T>(property);
            context.ReplacePropertyNameConfigs.Add(new ReplacePropertyNameConfiguration(propertyInfo, alias));
            return this;
        }

        public ITypedEntityMapper<T> MapRelation(string propertyName)
        {
            // No overload declared in this class accepts one string, so this call resolves to
            // MappingBuilder.Alias(string).
            Alias(propertyName);
            return this;
        }

        public ITypedEntityMapper<T> Alias(Expression<Func<T, object>> property)
        {
            PropertyInfo propertyInfo = GetPropertyInfo<T>(property);
            context.GetPropertyInfos().Add(propertyInfo);
            return this;
        }

        public ITypedEntityMapper<T> MapRelation(Type type, string name, bool? isOptional = null, Action<CommentBuilder> configureComment = null)
        {
            // Routes to OverrideMember, so in this class MapRelation with a Type records a member
            // variant.
            OverrideMember(type, name, isOptional, false, configureComment, null);
            return this;
        }

        public ITypedEntityMapper<T> Alias(Type sourceType, Type targetType, string name, bool? isOptional = null, Action<CommentBuilder> configureComment = null)
        {
            MapRelation(sourceType, targetType, name, isOptional, false, configureComment, null);
            return this;
        }

        public ITypedEntityMapper<T> MapRelation(ITypeReference type, string name, bool? isOptional = null, Action<CommentBuilder> configureComment = null)
        {
            OverrideMember((Type)((RecordWrapper)type).Source.Relationship, name, isOptional, false, configureComment, null);
            return this;
        }

        public ITypedEntityMapper<T> Alias(ITypeReference sourceType, ITypeReference targetType, string name, bool? isOptional = null, Action<CommentBuilder> configureComment = null)
        {
            // Both references must be RecordWrapper instances. Each is unwrapped to a Type before
            // the two-type relation is added.
            MapRelation((Type)((RecordWrapper)sourceType).Source.Relationship, (Type)((RecordWrapper)targetType).Source.Relationship, name, isOptional, false, configureComment, null);
            return this;
        }

        public ITypedEntityMapper<T> MapRelation(string propertyName, bool required)
        {
            // Resolves to MappingBuilder.Alias(string, bool), because no overload declared here
            // takes a string and a bool.
            Alias(propertyName, required);
            return this;
        }

        public ITypedEntityMapper<T> Alias(Expression<Func<T, object>> property, bool required)
        {
            PropertyInfo propertyInfo = GetPropertyInfo<T>(property);
            // Only the resolved name is passed on, so the property is looked up again by that name
            // on context.Relationship.
            Alias(propertyInfo.Name, required);
            return this;
        }

        public ITypedEntityMapper<T> Alias(string typeName, string name, bool? isOptional = null, Action<CommentBuilder> configureComment = null)
        {
            // Resolves to the base string-type MapRelation, because this class's two-string
            // MapRelation cannot take the extra arguments.
            MapRelation(typeName, name, isOptional, false, configureComment, null);
            return this;
        }

        public ITypedEntityMapper<T> Alias(string typeName, string name, Action<IValueWriter> configureValue, bool? isOptional = null, Action<CommentBuilder> configureComment = null)
        {
            MapRelation(typeName, name, configureValue, isOptional, false, configureComment, null);
            return this;
        }

        /// <summary>
        /// Accepts only a single, direct property access on TSource or on one of its base classes.
        /// </summary>
        private static PropertyInfo GetPropertyInfo<TSource>(Expression<Func<TSource, object>> propertyLambda)
        {
            Type type = typeof(TSource);
            Expression body = propertyLambda.Body;
            // Loops so that nested wrappers are all removed, for example a TypeAs around a
            // Convert.
            while (body.NodeType == ExpressionType.TypeAs || body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked)
            {
                body = ((UnaryExpression)body).Operand;
            }

            // Any body that is not a member access gets this message, whatever kind of node it
            // actually is.
            if (!(body is MemberExpression member))
            {
                throw new ArgumentException(string.Format("Expression '{0}' refers to a method, not a property.", propertyLambda));
            }

            PropertyInfo propertyInfo = member.Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new ArgumentException(string.Format("Expression '{0}' refers to a field, not a property.", propertyLambda));
            }

            // A chained access such as x => x.A.B reflects B from A's type. That type is neither
            // TSource nor a base class of it, so the argument is rejected. An inherited property
            // passes, because TSource is a subclass of its ReflectedType.
            if (type != propertyInfo.ReflectedType
                && !type.IsSubclassOf(propertyInfo.ReflectedType ?? throw new InvalidOperationException()))
            {
                throw new ArgumentException(string.Format("Expression '{0}' refers to a property that is not from type {1}.", propertyLambda, type));
            }

            return propertyInfo;
        }
    }
}

namespace Builders
{
    /// <summary>
    /// Most Configure overloads create a sub-builder over the same Options, let the callback write
    /// through it, then drop the builder and return Owner. Concrete subclasses must implement T, or
    /// Owner is null and every method returns null. Each subclass shown meets this.
    /// </summary>
    internal class BuilderBase<T> : ICommentable<T>, IExtendable<T>, IDecoratable<T>, IExportable<T>, IDefaultValueHost<T>, INamedBuilder<T>, IParameterSource<T>, IImplementing<T>, IResponseFilterHost<T>, BuilderHost<T>, IBodySource<T> where T : class
    {
        /// <summary>
        /// Holds this cast to T, so fluent calls return the caller's interface type instead of the
        /// base class.
        /// </summary>
        protected readonly T Owner;
        /// <summary>
        /// The shared options object that every setter and sub-builder writes into.
        /// </summary>
        protected readonly ItemResolution Options;

        protected BuilderBase(ItemResolution options)
        {
            Owner = this as T;
            Options = options;
        }

        public T Configure(Action<IDefaultValueBuilder> configure)
        {
            var builder = new DefaultValueBuilder(Options);
            configure(builder);
            return Owner;
        }

        public T Configure(Action<IResponseFilter> configure)
        {
            var builder = new TemplateBuilder2(Options);
            configure(builder);
            return Owner;
        }

        public T Configure(Action<ISchemaWriter> configure)
        {
            var writer = new EntityPropertyBuilder(Options);
            configure(writer);
            return Owner;
        }

        public T Configure(Action<IEntityMapper> configure)
        {
            var builder = new MappingBuilder(Options);
            configure(builder);
            return Owner;
        }

        public T Chain(Type type)
        {
            // Each call replaces any base type set earlier through SetBaseType.
            Options.SetBaseType(type);
            return Owner;
        }

        public T Chain(ITypeReference type)
        {
            // Same unwrapping as elsewhere: the argument must be a RecordWrapper.
            ItemSink sink = ((RecordWrapper)type).Source.Relationship;
            Options.SetBaseType((Type)sink);
            return Owner;
        }

        public T Configure(Action<IRuleChain> configure)
        {
            var builder = new EntityBuilder(Options);
            configure(builder);
            return Owner;
        }

        public T Configure(Action<ValueWriter> configure)
        {
            var writer = new LengthBuilder(Options);
            configure(writer);
            return Owner;
        }

        public T Configure(Action<IInterfaceBuilder> configure)
        {
            var builder = new InterfaceListBuilder(Options);
            configure(builder);
            return Owner;
        }

        public T SetOption(string name)
        {
            // Despite the method's name, the value goes to SetNamePrefix.
            Options.SetNamePrefix(name);
            return Owner;
        }

        public T Chain()
        {
            // Always passes true, so no method here turns the key setting off.
            Options.SetIsKey(true);
            return Owner;
        }

        public T Configure(Action<CommentBuilder> configure)
        {
            // Unlike the other sub-builders, TemplateBuilder gets no Options. Its built result is
            // stored into Options afterward, so a later call replaces the earlier value.
            var builder = new TemplateBuilder();
            configure(builder);
            Options.NavigationTarget = builder.Build();
            return Owner;
        }

        public T Configure(Action<IComponentBuilder> configure)
        {
            var builder = new ComponentBuilder(Options);
            configure(builder);
            return Owner;
        }

        public T SetFlag(bool value)
        {
            // The bool is widened to bool?, so this path never passes null.
            Options.SetDatabaseGeneratedOption((bool?)value);
            return Owner;
        }
    }

    /// <summary>
    /// Adds one Configure overload that gives the callback a mapper typed to TModel, sharing the
    /// same Options.
    /// </summary>
    internal class NestedBuilderBase<T, TModel> : BuilderBase<T>, ITypedMappingHost<T, TModel> where T : class
    {
        protected NestedBuilderBase(ItemResolution options) : base(options)
        {
        }

        public T Configure(Action<ITypedEntityMapper<TModel>> configure)
        {
            var builder = new TypedMappingBuilder<TModel>(Options);
            configure(builder);
            return Owner;
        }
    }

    /// <summary>
    /// Adds no members. It only groups extra interfaces over BuilderBase&lt;T&gt;.
    /// </summary>
    internal class ConfigurableBase<T> : BuilderBase<T>, IModelOptions<T>, IExportable<T>, INamedBuilder<T>, IParameterSource<T>, IBodySource<T>, IClassHost<T>, ICommentable<T>, IImplementing<T> where T : class
    {
        protected ConfigurableBase(ItemResolution options) : base(options)
        {
        }
    }
}

namespace App.OpenApi.Filters
{
    /// <summary>
    /// Has no members of its own. All behavior comes from ConfigurableBase, with Owner typed as
    /// StringClassOptions.
    /// </summary>
    internal class ObjectBuilder : ConfigurableBase<StringClassOptions>, StringClassOptions, IWriterHost<StringClassOptions>, IGenerics<StringClassOptions>, INamedBuilder<StringClassOptions>, IParameterSource<StringClassOptions>, IBodySource<StringClassOptions>, IValueHost<StringClassOptions>, IExportOptions<StringClassOptions>, IDocOptions<StringClassOptions>, INullableBuilder<StringClassOptions>
    {
        public ObjectBuilder(ItemResolution options) : base(options)
        {
        }
    }

    /// <summary>
    /// Has no members of its own. Returns ClassBuilder from every inherited fluent method.
    /// </summary>
    internal class ArrayBuilder : BuilderBase<ClassBuilder>, ClassBuilder, IClassHost<ClassBuilder>, ICommentable<ClassBuilder>, IImplementing<ClassBuilder>, IDecoratable<ClassBuilder>, IExtendable<ClassBuilder>, IGenerics<ClassBuilder>, INamedBuilder<ClassBuilder>, IParameterSource<ClassBuilder>, IExportOptions<ClassBuilder>, IDocOptions<ClassBuilder>, INullableBuilder<ClassBuilder>
    {
        public ArrayBuilder(ItemResolution options) : base(options)
        {
        }
    }
}

namespace Builders
{
    /// <summary>
    /// Passes T as both the model for typed mappings and the type argument of the returned
    /// ICollectionOptions.
    /// </summary>
    internal class CollectionBuilder<T> : NestedBuilderBase<ICollectionOptions<T>, T>, ICollectionOptions<T>, ICollectionHost<ICollectionOptions<T>, T>, ICommentable<ICollectionOptions<T>>, ITypedMappingHost<ICollectionOptions<T>, T>, IDecoratable<ICollectionOptions<T>>, IExtendable<ICollectionOptions<T>>, IGenerics<ICollectionOptions<T>>, INamedBuilder<ICollectionOptions<T>>, IParameterSource<ICollectionOptions<T>>, IExportOptions<ICollectionOptions<T>>, IDocOptions<ICollectionOptions<T>>, INullableBuilder<ICollectionOptions<T>>
    {
        public CollectionBuilder(ItemResolution options) : base(options)
        {
        }
    }
}

namespace App.OpenApi.Filters
{
    /// <summary>
    /// Adds two enum-specific setters to the shared BuilderBase behavior, both writing into
    /// Options.
    /// </summary>
    internal class ValueBuilder : BuilderBase<StringEnumOptions>, StringEnumOptions, INamedBuilder<StringEnumOptions>, BuilderHost<StringEnumOptions>
    {
        public ValueBuilder(ItemResolution options) : base(options)
        {
        }

        /// <summary>The values of the enum are written as their names (string values).</summary>
        public StringEnumOptions Reset()
        {
            // Always sets the row-version flag on Options to true.
            Options.SetIsRowVersion(true);
            return this;
        }

        /// <summary>Gives the named member a string value of its own.</summary>
        public StringEnumOptions Name(string name, string value)
        {
            // Writes the value through the indexer of the collection returned by
            // GetStringAnnotations, keyed by the member name.
            Options.GetStringAnnotations()[name] = value;
            return this;
        }
    }
}
