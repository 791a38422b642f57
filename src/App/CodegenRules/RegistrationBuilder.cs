using App.Extensions;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using App.PropertyTracking;
using Builders;
using Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace App.CodegenRules
{
    /// <summary>
    /// Shared base for the fluent registration builders. Every Register* overload creates an entry,
    /// appends it where the code shows, and returns this object cast to T0 so calls can be chained.
    /// The model and path lists are shared, so nested groups write into the same collections as
    /// their parent.
    /// </summary>
    internal abstract class RegistrationBuilder<T0> : ISchemaRoot, INamedTypeBuilder<T0>, IClassRegistrar<T0>, GenericHost<T0>, IObjectTypeBuilder<T0>, IFileBuilder<T0>, ITypeRegistry<T0>, IMapBuilder<T0>, IArrayResolver<T0>, IDictionaryResolver<T0> where T0 : IDefinitionBase
    {
        /// <summary>
        /// Creates the builder for a nested group. The same Models and Paths lists are passed in so
        /// that child registrations land in the parent's collections and only the base path
        /// differs.
        /// </summary>
        protected abstract T0 CreateRegistration(List<ItemResolution> models, List<CodeItem> paths, string basePath);

        protected RegistrationBuilder(List<ItemResolution> models, List<CodeItem> paths, string basePath) : base(models, paths, basePath)
        {
        }

        /// <summary>
        /// Adds a model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="meta">Reference that is passed through unchanged.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This object</returns>
        public T0 Register(string name, ref ClassDefinitionResult meta, Action<StringClassOptions>? builder = null)
        {
            // meta is never read or written here, so the caller's value is left exactly as it was.
            var model = CreateModel(name);

            builder?.Invoke(new ObjectBuilder(model));

            // The cast goes through object because this is not statically known to be T0. A
            // derived class whose own type is not T0 makes every fluent call throw
            // InvalidCastException.
            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, Action<StringClassOptions>? builder = null)
        {
            var model = CreateModel(name);

            builder?.Invoke(new ObjectBuilder(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, out ClassDefinitionResult meta)
        {
            var model = CreateModel(name);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, Action<StringClassOptions>? builder, out ClassDefinitionResult meta)
        {
            var model = CreateModel(name);

            builder?.Invoke(new ObjectBuilder(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its class definition.
        /// </summary>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This builder object</returns>
        public T0 MapGeneric<T>(Action<ICollectionOptions<T>>? builder = null)
        {
            var model = CreateModel(null, typeof(T));

            builder?.Invoke(new CollectionBuilder<T>(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its class definition.
        /// </summary>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This builder object</returns>
        public T0 MapGeneric<T>(out ClassDefinitionResult meta)
        {
            var model = CreateModel(null, typeof(T));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its class definition.
        /// </summary>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This builder object</returns>
        public T0 MapGeneric<T>(Action<ICollectionOptions<T>>? builder, out ClassDefinitionResult meta)
        {
            var model = CreateModel(null, typeof(T));

            builder?.Invoke(new CollectionBuilder<T>(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This builder object</returns>
        public T0 Configure(Type type, Action<ClassBuilder>? builder = null)
        {
            var model = CreateModel(null, type);

            builder?.Invoke(new ArrayBuilder(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This builder object</returns>
        public T0 Configure(Type type, out ClassDefinitionResult meta)
        {
            var model = CreateModel(null, type);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This builder object</returns>
        public T0 Configure(Type type, Action<ClassBuilder>? builder, out ClassDefinitionResult meta)
        {
            var model = CreateModel(null, type);

            builder?.Invoke(new ArrayBuilder(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enumerable model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, Action<Endpoint>? builder = null)
        {
            var model = CreateModel(name);

            // Flags are set before the builder callback runs, so the callback sees them already
            // applied.
            model.IsEnumerable(true);

            builder?.Invoke(new ServiceComponentF(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enumerable model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, out IImplementation meta)
        {
            var model = CreateModel(name);

            model.IsEnumerable(true);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enumerable model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, Action<Endpoint>? builder, out IImplementation meta)
        {
            var model = CreateModel(name);

            model.IsEnumerable(true);

            builder?.Invoke(new ServiceComponentF(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its class definition.
        /// </summary>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This object</returns>
        public T0 Index<T>(Action<EnumItemOptions<T>>? builder = null)
        {
            var model = CreateModel(null, typeof(T));

            builder?.Invoke(new ItemComponent<T>(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its class definition.
        /// </summary>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Index<T>(out IImplementation meta)
        {
            var model = CreateModel(null, typeof(T));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its class definition.
        /// </summary>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Index<T>(Action<EnumItemOptions<T>>? builder, out IImplementation meta)
        {
            var model = CreateModel(null, typeof(T));

            builder?.Invoke(new ItemComponent<T>(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This object</returns>
        public T0 Configure(Type type, Action<TypeClassOptions>? builder = null)
        {
            var model = CreateModel(null, type);

            builder?.Invoke(new ServiceComponentG(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(Type type, out IImplementation meta)
        {
            var model = CreateModel(null, type);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(Type type, Action<TypeClassOptions>? builder, out IImplementation meta)
        {
            var model = CreateModel(null, type);

            builder?.Invoke(new ServiceComponentG(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enumerable model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, Action<StringFileOptions>? builder = null)
        {
            var model = CreateModel(name);

            // This model is both nullable and enumerable, and both flags are set before the
            // callback runs.
            model.IsNullable(true);
            model.IsEnumerable(true);

            builder?.Invoke(new ServiceComponentD(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enumerable model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, out IValueHolder meta)
        {
            var model = CreateModel(name);

            model.IsNullable(true);
            model.IsEnumerable(true);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enumerable model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, Action<StringFileOptions>? builder, out IValueHolder meta)
        {
            var model = CreateModel(name);

            model.IsNullable(true);
            model.IsEnumerable(true);

            builder?.Invoke(new ServiceComponentD(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This object</returns>
        public T0 Configure(Type type, Action<TypeFileOptions>? builder = null)
        {
            var model = CreateModel(null, type);

            model.IsNullable(true);
            // Open generic interfaces arrive here from RegisterTypes, so they are marked as
            // nullable enumerable maps.
            model.IsMap(true);
            model.IsEnumerable(true);

            builder?.Invoke(new ServiceComponentE(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(Type type, out IValueHolder meta)
        {
            var model = CreateModel(null, type);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(Type type, Action<TypeFileOptions>? builder, out IValueHolder meta)
        {
            var model = CreateModel(null, type);

            model.IsNullable(true);
            model.IsMap(true);
            model.IsEnumerable(true);

            builder?.Invoke(new ServiceComponentE(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, Action<StringDocOptions>? builder = null)
        {
            var model = CreateModel(name);

            model.IsNullable(true);

            builder?.Invoke(new ServiceComponentB(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, out IRecordSource meta)
        {
            var model = CreateModel(name);

            model.IsNullable(true);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the model type.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(string name, Action<StringDocOptions>? builder, out IRecordSource meta)
        {
            var model = CreateModel(name);

            model.IsNullable(true);

            builder?.Invoke(new ServiceComponentB(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <returns>This object</returns>
        public T0 Configure(Type type, Action<TypeDocOptions>? builder = null)
        {
            var model = CreateModel(null, type);

            // Open generic classes arrive here from RegisterTypes, so they are marked as nullable
            // maps.
            model.IsNullable(true);
            model.IsMap(true);

            builder?.Invoke(new ServiceComponentC(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(Type type, out IRecordSource meta)
        {
            var model = CreateModel(null, type);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type based on its type.
        /// </summary>
        /// <param name="type">The .NET type of the model.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 Configure(Type type, Action<TypeDocOptions>? builder, out IRecordSource meta)
        {
            var model = CreateModel(null, type);

            model.IsNullable(true);
            model.IsMap(true);

            builder?.Invoke(new ServiceComponentC(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type derived from an added model type, mapping the given type arguments onto its properties.
        /// </summary>
        /// <param name="record">Model type added via other method.</param>
        /// <param name="arguments">Type arguments to map.</param>
        /// <param name="meta">Output parameter of the method. Represents the derived model type.</param>
        /// <returns>This object</returns>
        public T0 MakeGeneric(IRecordSource record, IEnumerable<ITypeReference> arguments, out IDisplayable meta)
        {
            // The record must have been produced by this builder, because any other IRecordSource
            // implementation makes the cast throw InvalidCastException.
            var source = ((RecordWrapper)record).Source;
            var model = CreateModel(source, false);

            // Mapping runs after the derived entry exists, because it writes into that entry using
            // the source's properties.
            PropertyMapper.MapProperties(arguments, source, model);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a model type derived from an added model type, mapping the configured type arguments onto its properties.
        /// </summary>
        /// <param name="record">Model type added via other method.</param>
        /// <param name="configure">Builder method that adds the type arguments.</param>
        /// <param name="meta">Output parameter of the method. Represents the derived model type.</param>
        /// <returns>This object</returns>
        public T0 MakeGeneric(IRecordSource record, Action<IArgumentBuilder> configure, out IDisplayable meta)
        {
            var source = ((RecordWrapper)record).Source;
            var model = CreateModel(source, false);

            var arguments = new ArgumentListBuilder();
            // configure is invoked without a null check, so passing null throws
            // NullReferenceException before any mapping happens.
            configure.Invoke(arguments);

            // Only the arguments collected by the callback are mapped. An empty callback maps an
            // empty argument list.
            PropertyMapper.MapProperties(arguments.Arguments, source, model);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enumerable model type derived from an added model type, mapping the given type arguments onto its properties.
        /// </summary>
        /// <param name="record">Model type added via other method.</param>
        /// <param name="arguments">Type arguments to map.</param>
        /// <param name="meta">Output parameter of the method. Represents the derived model type.</param>
        /// <returns>This object</returns>
        public T0 MakeGeneric(IValueHolder record, IEnumerable<ITypeReference> arguments, out IVersioned meta)
        {
            var source = ((RecordWrapper)record).Source;
            // The enumerable flag is passed into CreateModel and then set again on the result.
            // Both paths leave the model enumerable.
            var model = CreateModel(source, true);

            model.IsEnumerable(true);

            PropertyMapper.MapProperties(arguments, source, model);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enumerable model type derived from an added model type, mapping the configured type arguments onto its properties.
        /// </summary>
        /// <param name="record">Model type added via other method.</param>
        /// <param name="configure">Builder method that adds the type arguments.</param>
        /// <param name="meta">Output parameter of the method. Represents the derived model type.</param>
        /// <returns>This object</returns>
        public T0 MakeGeneric(IValueHolder record, Action<IArgumentBuilder> configure, out IVersioned meta)
        {
            var source = ((RecordWrapper)record).Source;
            // The record must come from this builder, or the cast throws InvalidCastException.
            var model = CreateModel(source, true);

            model.IsEnumerable(true);

            var arguments = new ArgumentListBuilder();
            configure.Invoke(arguments);

            PropertyMapper.MapProperties(arguments.Arguments, source, model);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enum model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the enum model type.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the enum model type.</param>
        /// <returns>This object</returns>
        public T0 AddEnum(string name, Action<StringEnumOptions>? builder = null)
        {
            var model = CreateModel(name);

            // The enum flag is set before the callback so that enum-specific options act on an
            // enum model.
            model.IsEnum(true);

            builder?.Invoke(new ValueBuilder(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enum model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the enum model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the enum model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 AddEnum(string name, out EnumDefinitionResult meta)
        {
            var model = CreateModel(name);

            model.IsEnum(true);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enum model type with the specified type name.
        /// </summary>
        /// <param name="name">Name of the enum model type.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the enum model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the enum model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 AddEnum(string name, Action<StringEnumOptions>? builder, out EnumDefinitionResult meta)
        {
            var model = CreateModel(name);

            model.IsEnum(true);

            builder?.Invoke(new ValueBuilder(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enum model type based on its CLR type.
        /// </summary>
        /// <typeparam name="T">The enum type to add.</typeparam>
        /// <param name="builder">Optional builder method that can add attributes etc. on the enum model type.</param>
        /// <returns>This object</returns>
        public T0 AddEnum<T>(Action<EnumBuilder>? builder = null) where T : Enum
        {
            // Forwards to the Type overload, so generic and non-generic registration create
            // identical entries.
            return AddEnum(typeof(T), builder);
        }

        /// <summary>
        /// Adds an enum model type based on its CLR type.
        /// </summary>
        /// <typeparam name="T">The enum type to add.</typeparam>
        /// <param name="meta">Output parameter of the method. Represents the enum model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 AddEnum<T>(out EnumDefinitionResult meta) where T : Enum
        {
            var model = CreateModel(null, typeof(T));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enum model type based on its CLR type.
        /// </summary>
        /// <typeparam name="T">The enum type to add.</typeparam>
        /// <param name="builder">Optional builder method that can add attributes etc. on the enum model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the enum model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 AddEnum<T>(Action<EnumBuilder>? builder, out EnumDefinitionResult meta) where T : Enum
        {
            var model = CreateModel(null, typeof(T));

            builder?.Invoke(new ServiceComponentA(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enum model type based on its CLR type.
        /// </summary>
        /// <param name="type">The .NET type of the enum.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the enum model type.</param>
        /// <returns>This object</returns>
        public T0 AddEnum(Type type, Action<EnumBuilder>? builder = null)
        {
            var model = CreateModel(null, type);

            builder?.Invoke(new ServiceComponentA(model));

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enum model type based on its CLR type.
        /// </summary>
        /// <param name="type">The .NET type of the enum.</param>
        /// <param name="meta">Output parameter of the method. Represents the enum model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 AddEnum(Type type, out EnumDefinitionResult meta)
        {
            var model = CreateModel(null, type);

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds an enum model type based on its CLR type.
        /// </summary>
        /// <param name="type">The .NET type of the enum.</param>
        /// <param name="builder">Optional builder method that can add attributes etc. on the enum model type.</param>
        /// <param name="meta">Output parameter of the method. Represents the enum model type when added to this builder.</param>
        /// <returns>This object</returns>
        public T0 AddEnum(Type type, Action<EnumBuilder>? builder, out EnumDefinitionResult meta)
        {
            var model = CreateModel(null, type);

            builder?.Invoke(new ServiceComponentA(model));

            meta = new RecordWrapper(model);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds multiple model types via their class type.<br />
        /// Class type can be an enum, interface or class.
        /// </summary>
        /// <param name="types">Class types of model types to be added.</param>
        /// <returns>This builder object</returns>
        public T0 Include(params Type[] types)
        {
            // The checks run in order: enum, then interface, then class. Enums and interfaces are
            // not classes, so each type matches exactly one branch. Structs and other value types
            // fall through to the final branch.
            foreach (var type in types)
            {
                if (type.IsEnum)
                {
                    AddEnum(type);
                }
                else if (type.IsInterface)
                {
                    if (type.IsGenericTypeDefinition)
                    {
                        // The cast picks the TypeFileOptions overload. A bare null would match
                        // several RegisterScoped overloads and not compile.
                        Configure(type, (Action<TypeFileOptions>?)null);
                    }
                    else
                    {
                        // Non-generic interfaces go to the singleton overload, which sets no extra
                        // flags.
                        Configure(type, (Action<TypeClassOptions>?)null);
                    }
                }
                else if (type.IsClass)
                {
                    if (type.IsGenericTypeDefinition)
                    {
                        // The cast selects the TypeDocOptions overload, which marks open generic
                        // classes as nullable maps.
                        Configure(type, (Action<TypeDocOptions>?)null);
                    }
                    else
                    {
                        Configure(type, (Action<ClassBuilder>?)null);
                    }
                }
                else
                {
                    // Value types that are not enums are added with no flags and no builder
                    // callback.
                    CreateModel(null, type);
                }
            }

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds multiple model types via their class type.<br />
        /// Class type can be an enum, interface or class.
        /// </summary>
        /// <param name="types">Class types of model types to be added.</param>
        /// <returns>This builder object</returns>
        public T0 Include(IEnumerable<Type> types)
        {
            // The sequence is materialised once, so it is enumerated a single time before
            // registration starts.
            return Include(types.ToArray());
        }

        /// <summary>
        /// Adds multiple model types via the exported class types of the assemblies.
        /// </summary>
        /// <param name="sourceAssemblies">Source assemblies the class types included in.</param>
        /// <returns>This builder object</returns>
        public T0 Include(params Assembly[] sourceAssemblies)
        {
            foreach (var sourceAssembly in sourceAssemblies)
            {
                // ExportedTypes yields only publicly visible types. A type exported by two given
                // assemblies, or passed in twice, is registered twice because nothing removes
                // duplicates.
                Include(sourceAssembly.ExportedTypes.ToArray());
            }

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a nested group whose base path is combined with the given sub path.
        /// </summary>
        /// <param name="path">Sub path of the nested group.</param>
        /// <param name="configure">Optional builder method for the nested group.</param>
        /// <returns>This object</returns>
        public T0 AddCustomFile(string path, Action<T0> configure)
        {
            // The child shares Models and Paths with this builder. Its base path is RootPath
            // combined with the sub path.
            var child = CreateRegistration(Models, Paths, PathExtensions.CombinePath(RootPath, path));

            // A null callback still creates the child; the null-conditional call just skips
            // configuring it.
            configure?.Invoke(child);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds custom path via its name.
        /// </summary>
        /// <param name="name">Name of custom path.</param>
        /// <param name="builder">Optional builder method that can add additional attributes to API path.</param>
        /// <returns>This object</returns>
        public T0 AddCustomFile(string name, Action<ExtractedItem>? builder = null)
        {
            var path = new CodeItem(Models);
            {
                path.SetName(name);
                // A null RootPath becomes an empty base path, so paths in the root group never
                // carry a null base path.
                path.SetBasePath(RootPath ?? string.Empty);
            }

            var builder2 = new ConfigurationBuilder(path);
            // The builder runs before the path is added. If it throws, the path is never appended
            // to Paths.
            builder?.Invoke(builder2);

            // Paths keep insertion order. Registering the same name twice adds two entries.
            Paths.Add(path);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds custom path via its name.
        /// </summary>
        /// <param name="name">Name of custom path.</param>
        /// <param name="builder">Optional builder method that can add additional attributes to API path.</param>
        /// <param name="meta">Output parameter of the method. Represents the added path.</param>
        /// <returns>This object</returns>
        public T0 AddCustomFile(string name, Action<ExtractedItem>? builder, out TypeDescriptor meta)
        {
            var path = new CodeItem(Models);
            {
                path.SetName(name);
                // As above, a null RootPath becomes an empty base path.
                path.SetBasePath(RootPath ?? string.Empty);
            }

            var builder2 = new ConfigurationBuilder(path);
            builder?.Invoke(builder2);

            Paths.Add(path);

            // meta wraps both the path and its configuration builder, so later changes through
            // meta act on the same objects.
            meta = new ViewModelBinder(path, builder2);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a custom response type built by the given builder method.
        /// </summary>
        /// <param name="builder">Builder method of the response type.</param>
        /// <param name="meta">Output parameter of the method. Represents the built response type.</param>
        /// <returns>This object</returns>
        public T0 Build(Action<RootOptions> builder, out ExtensionResult meta)
        {
            // builder is required here, unlike the optional callbacks elsewhere, because the
            // result comes entirely from what it builds.
            if (builder == null) throw new ArgumentNullException(nameof(builder));

            var builder2 = new TypeTemplateBuilder();
            builder.Invoke(builder2);

            // Build runs only after the callback has finished, so the result reflects everything
            // the callback set.
            meta = builder2.Build();

            return (T0)(object)this;
        }

        #region Model

        ItemResolution CreateModel(string? name, Type? type = null)
        {
            // With a CLR type the type itself is the subject. With only a name, an ItemOptions
            // placeholder stands in for the missing type. When both are null the placeholder has a
            // null name.
            var subject = type ?? new ItemOptions(name, null, false);
            var model = new ItemSink(subject);
            var entry = new ItemResolution(Models, model);
            {
                entry.ModelNamespace(RootPath);
                entry.Name(name);
                // The full type name flag is set only for name-only models, which have no CLR type
                // to take a name from.
                entry.FullTypeName(type == null);
            }

            // Only the placeholder needs binding back to its entry. A real Type is never an
            // ItemOptions, so this branch runs only when type is null.
            if (subject is ItemOptions options)
            {
                options.Bind(entry);
            }

            // No duplicate check is made, so registering the same type or name twice adds two
            // entries.
            Models.Add(entry);
            return entry;
        }

        /// <summary>
        /// Builds a derived model from an existing entry. Unlike the overload above, this one does
        /// not add the result to Models; the caller reaches it only through the returned entry.
        /// </summary>
        ItemResolution CreateModel(ItemResolution model, bool isEnumerable)
        {
            // Requires the source entry to have an UnderlyingType. The null-forgiving operator
            // only silences the warning, so a null value throws NullReferenceException here.
            var type = new ItemOptions(model.Relationship!.Name, null, false);
            var subject = new ItemSink(type);
            var result = new ItemResolution(Models, subject);
            {
                result.IsEnumerable(isEnumerable);
                // Derived models are always flagged as maps, whatever isEnumerable says.
                result.IsMap(true);
                result.SourceType(model.Relationship);
                result.FullTypeName(true);
            }
            // type is always an ItemOptions at this point, so the bind always runs and ties the
            // placeholder to the new entry.
            if (type is ItemOptions options)
            {
                options.Bind(result);
            }
            // The full underlying type name is copied only when the source has one, so the result
            // keeps its own default otherwise.
            if (model.FullUnderlyingTypeName() != null)
            {
                result.FullUnderlyingTypeName(model.FullUnderlyingTypeName()!);
            }

            // AddRange copies the current contents. CLR types or nested models added to the source
            // afterwards do not show up in the derived model.
            result.ClrTypes().AddRange(model.ClrTypes());

            result.NestedModels.AddRange(model.NestedModels);

            return result;
        }

        /// <summary>
        /// Adds a list model type with the element type.
        /// </summary>
        /// <param name="type">Element type of the list.</param>
        /// <param name="meta">Output parameter of the method.</param>
        /// <returns>This object</returns>
        public T0 CreateArray(Type type, out ArrayReference meta)
        {
            // MakeGenericType throws ArgumentException for types that cannot be generic arguments,
            // such as pointer or by-ref types. For int the result is List<int>.
            var collectionType = typeof(List<>).MakeGenericType(type);
            var subject = new ItemSink(collectionType);
            var entry = new ItemResolution(Models, subject);
            {
                entry.ModelNamespace(RootPath);
                // Type.Name of a constructed generic omits the arguments. For List<int> the name
                // is "List`1", so all lists registered this way share that name.
                entry.Name(collectionType.Name);
            }
            {
                // The element type is recorded both as a type argument and as an underlying CLR
                // type, and the two lists are kept in step.
                entry.TypeArguments().Add(type);

                entry.ClrUnderlyingTypes().Add(type);
            }

            // The list entry is not appended to Models here; it is reachable through meta.
            meta = new RecordWrapper(entry);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a list model type with the element model type.
        /// </summary>
        /// <param name="reference">Element model type added via other method.</param>
        /// <param name="meta">Output parameter of the method.</param>
        /// <returns>This object</returns>
        public T0 CreateArray(ITypeReference reference, out ArrayReference meta)
        {
            // The reference must be a wrapper made by this builder, and its source needs a
            // non-null UnderlyingType; otherwise the cast or MakeGenericType throws.
            var type = ((RecordWrapper)reference).Source.Relationship;
            var collectionType = typeof(List<>).MakeGenericType(type);
            var subject = new ItemSink(collectionType);
            var entry = new ItemResolution(Models, subject);
            {
                entry.ModelNamespace(RootPath);
                entry.Name(collectionType.Name);
            }
            {
                entry.TypeArguments().Add(type);

                entry.ClrUnderlyingTypes().Add(type);
            }

            meta = new RecordWrapper(entry);

            return (T0)(object)this;
        }

        /// <summary>
        /// Adds a list model type with the full name of the element type.
        /// </summary>
        /// <param name="typeName">Full name of the element type. Model name will be the same.</param>
        /// <param name="meta">Output parameter of the method.</param>
        /// <returns>This object</returns>
        public T0 CreateArray(string typeName, out ArrayReference meta)
        {
            // The third argument differs from CreateModel's name-only placeholder, which passes
            // false.
            var type = new ItemOptions(typeName, null, true);
            var subject = new ItemSink(type);
            var entry = new ItemResolution(Models, subject);
            {
                entry.ModelNamespace(RootPath);
                entry.Name(typeName);
                entry.FullTypeName(true);
            }
            {
                // Binding ties the placeholder to its entry before the entry is wrapped and used
                // as an element type.
                type.Bind(entry);
            }

            // The placeholder element entry is neither added to Models nor returned, so only the
            // list refers to it.
            var meta1 = new RecordWrapper(entry);
            // Delegates to the reference overload, which reads UnderlyingType from the placeholder
            // entry.
            CreateArray(meta1, out var meta2);

            meta = meta2;

            return (T0)(object)this;
        }

        /// <summary>
        /// Add map model type with the key and value class type.
        /// </summary>
        /// <param name="key">Class type of key.</param>
        /// <param name="value">Class type of value.</param>
        /// <param name="meta">Output parameter of the method.</param>
        /// <returns>This object</returns>
        public T0 ResolveDictionary(Type key, Type value, out CodeTypeReference meta)
        {
            // Key comes first and value second, matching Dictionary<TKey,TValue>. For
            // Dictionary<string,int> the model name becomes "Dictionary`2".
            var type = typeof(Dictionary<,>).MakeGenericType(key, value);
            var subject = new ItemSink(type);
            var entry = new ItemResolution(Models, subject);
            {
                entry.ModelNamespace(RootPath);
                entry.Name(type.Name);
            }
            {
                // Type arguments and underlying types are added key first, then value. Code that
                // reads them back by index depends on that order.
                entry.TypeArguments().Add(key);
                entry.TypeArguments().Add(value);

                entry.ClrUnderlyingTypes().Add(key);
                entry.ClrUnderlyingTypes().Add(value);
            }

            // The map entry is not appended to Models here; it is reachable through meta.
            meta = new RecordWrapper(entry);

            return (T0)(object)this;
        }

        /// <summary>
        /// Add map model type with the key and value model type.
        /// </summary>
        /// <param name="key">Key model type added via other method.</param>
        /// <param name="value">Value model type added via other method.</param>
        /// <param name="meta">Output parameter of the method.</param>
        /// <returns>This object</returns>
        public T0 ResolveDictionary(ITypeReference key, ITypeReference value, out CodeTypeReference meta)
        {
            // Both references must be wrappers made by this builder, with non-null underlying
            // types.
            var keyType = ((RecordWrapper)key).Source.Relationship;
            var valueType = ((RecordWrapper)value).Source.Relationship;
            var type = typeof(Dictionary<,>).MakeGenericType(keyType, valueType);
            var subject = new ItemSink(type);
            var entry = new ItemResolution(Models, subject);
            {
                entry.ModelNamespace(RootPath);
                entry.Name(type.Name);
            }
            {
                entry.TypeArguments().Add(keyType);
                entry.TypeArguments().Add(valueType);

                entry.ClrUnderlyingTypes().Add(keyType);
                entry.ClrUnderlyingTypes().Add(valueType);
            }

            meta = new RecordWrapper(entry);

            return (T0)(object)this;
        }

        /// <summary>
        /// Add map model type with the full names of the key and value types.
        /// </summary>
        /// <param name="keyName">Full name of key type. Model name will be the same.</param>
        /// <param name="valueName">Full name of value type. Model name will be the same.</param>
        /// <param name="meta">Output parameter of the method.</param>
        /// <returns>This object</returns>
        public T0 ResolveDictionary(string keyName, string valueName, out CodeTypeReference meta)
        {
            // The key and value placeholders are built the same way as in the string list
            // overload, and neither is added to Models.
            var keyType = new ItemOptions(keyName, null, true);
            var keySubject = new ItemSink(keyType);
            var keyModel = new ItemResolution(Models, keySubject);
            {
                keyModel.ModelNamespace(RootPath);
                keyModel.Name(keyName);
                keyModel.FullTypeName(true);
            }
            {
                keyType.Bind(keyModel);
            }

            var valueType = new ItemOptions(valueName, null, true);
            var valueSubject = new ItemSink(valueType);
            var valueModel = new ItemResolution(Models, valueSubject);
            {
                valueModel.ModelNamespace(RootPath);
                valueModel.Name(valueName);
                valueModel.FullTypeName(true);
            }
            {
                valueType.Bind(valueModel);
            }

            // Delegates to the reference overload, which builds the dictionary from the
            // placeholders' underlying types.
            ResolveDictionary(new RecordWrapper(keyModel), new RecordWrapper(valueModel), out meta);

            return (T0)(object)this;
        }

        /// <summary>
        /// Add map model type with the key class type and value model type.
        /// </summary>
        /// <param name="key">Class type of key.</param>
        /// <param name="value">Value model type added via other method.</param>
        /// <param name="meta">Output parameter of the method.</param>
        /// <returns>This object</returns>
        public T0 ResolveDictionary(Type key, ITypeReference value, out CodeTypeReference meta)
        {
            // value must be a wrapper made by this builder, or the cast throws
            // InvalidCastException.
            var valueType = ((RecordWrapper)value).Source.Relationship;
            var type = typeof(Dictionary<,>).MakeGenericType(key, valueType);
            var subject = new ItemSink(type);
            var entry = new ItemResolution(Models, subject);
            {
                entry.ModelNamespace(RootPath);
                entry.Name(type.Name);
            }
            {
                entry.TypeArguments().Add(key);
                entry.TypeArguments().Add(valueType);

                entry.ClrUnderlyingTypes().Add(key);
                entry.ClrUnderlyingTypes().Add(valueType);
            }

            meta = new RecordWrapper(entry);

            return (T0)(object)this;
        }

        /// <summary>
        /// Add map model type with the key model type and value class type.
        /// </summary>
        /// <param name="key">Key model type added via other method.</param>
        /// <param name="value">Class type of value.</param>
        /// <param name="meta">Output parameter of the method.</param>
        /// <returns>This object</returns>
        public T0 ResolveDictionary(ITypeReference key, Type value, out CodeTypeReference meta)
        {
            // key must be a wrapper made by this builder, or the cast throws InvalidCastException.
            var keyType = ((RecordWrapper)key).Source.Relationship;
            var type = typeof(Dictionary<,>).MakeGenericType(keyType, value);
            var subject = new ItemSink(type);
            var entry = new ItemResolution(Models, subject);
            {
                entry.ModelNamespace(RootPath);
                entry.Name(type.Name);
            }
            {
                entry.TypeArguments().Add(keyType);
                entry.TypeArguments().Add(value);

                entry.ClrUnderlyingTypes().Add(keyType);
                entry.ClrUnderlyingTypes().Add(value);
            }

            meta = new RecordWrapper(entry);

            return (T0)(object)this;
        }

        /// <summary>
        /// Add map model type with the key class type and the full name of the value type.
        /// </summary>
        /// <param name="key">Class type of key.</param>
        /// <param name="valueName">Full name of value type. Model name will be the same.</param>
        /// <param name="meta">Output parameter of the method.</param>
        /// <returns>This object</returns>
        public T0 ResolveDictionary(Type key, string valueName, out CodeTypeReference meta)
        {
            var valueType = new ItemOptions(valueName, null, true);
            var valueSubject = new ItemSink(valueType);
            var valueModel = new ItemResolution(Models, valueSubject);
            {
                valueModel.ModelNamespace(RootPath);
                valueModel.Name(valueName);
                valueModel.FullTypeName(true);
            }
            {
                valueType.Bind(valueModel);
            }

            // Only the value needs a placeholder; the key CLR type is passed through as is.
            ResolveDictionary(key, new RecordWrapper(valueModel), out meta);

            return (T0)(object)this;
        }

        /// <summary>
        /// Add map model type with the full name of the key type and the value class type.
        /// </summary>
        /// <param name="keyName">Full name of key type. Model name will be the same.</param>
        /// <param name="value">Class type of value.</param>
        /// <param name="meta">Output parameter of the method.</param>
        /// <returns>This object</returns>
        public T0 ResolveDictionary(string keyName, Type value, out CodeTypeReference meta)
        {
            var keyType = new ItemOptions(keyName, null, true);
            var keySubject = new ItemSink(keyType);
            var keyModel = new ItemResolution(Models, keySubject);
            {
                keyModel.ModelNamespace(RootPath);
                keyModel.Name(keyName);
                keyModel.FullTypeName(true);
            }
            {
                keyType.Bind(keyModel);
            }

            // Only the key needs a placeholder; the value CLR type is passed through as is.
            ResolveDictionary(new RecordWrapper(keyModel), value, out meta);

            return (T0)(object)this;
        }

        #endregion
    }
}
