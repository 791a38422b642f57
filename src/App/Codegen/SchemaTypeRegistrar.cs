/*
 * Validates registration arguments, then casts the given Definition to the builder interface that
 * owns the requested operation and forwards the call, handing back that builder's out result. Each
 * callback is wrapped in a lambda using ?.Invoke, so a null callback reaches the builder as a
 * no-op delegate instead of null. An explicit interface cast throws InvalidCastException when the
 * definition lacks that interface, so a definition must implement the interface each method casts
 * to.
 */
namespace App.Codegen
{
    using Abstractions;
    using App.Bootstrap;
    using App.OpenApi.Filters;
    using App.OpenApi.Models;
    using Builders;

    internal class SchemaTypeRegistrar : IFileGenerator
    {
        /// <summary>
        /// Argument checks run before the cast, so a null definition or empty name fails with an
        /// argument exception rather than an invalid cast; on a DefinitionWrapper the call lands on
        /// Configure(string, Action&lt;Endpoint&gt;, out IImplementation).
        /// </summary>
        public void AddNamedType(Definition definition, string typeName, AngularOptions? options, System.Action<Endpoint> builder, out IImplementation implementation)
        {
            if (definition == null)
            {
                throw new System.ArgumentNullException("definition");
            }
            if (string.IsNullOrEmpty(typeName))
            {
                throw new System.ArgumentException("Type name cannot be null or empty", "typeName");
            }

            ((INamedTypeBuilder<Definition>)definition).Configure(typeName, (Endpoint endpoint) => builder?.Invoke(endpoint), out implementation);
        }
        
        /// <summary>
        /// On a DefinitionWrapper this reaches AddEnum(Type, Action&lt;EnumBuilder&gt;, out
        /// EnumDefinitionResult).
        /// </summary>
        public void AddEnumType(Definition definition, System.Type valueType, AngularOptions? options, System.Action<EnumBuilder> builder, out EnumDefinitionResult enumDeclaration)
        {
            if (definition == null)
            {
                throw new System.ArgumentNullException("definition");
            }
            if (valueType == null)
            {
                throw new System.ArgumentNullException("enumType");
            }

            ((GenericHost<Definition>)definition).AddEnum(valueType, (EnumBuilder enumBuilder) => builder?.Invoke(enumBuilder), out enumDeclaration);
        }

        /// <summary>
        /// On a DefinitionWrapper this reaches the Configure overload taking a Type and
        /// Action&lt;ClassBuilder&gt; that yields a ClassDefinitionResult.
        /// </summary>
        public void AddClassType(Definition definition, System.Type valueType, AngularOptions? options, System.Action<ClassBuilder> builder, out ClassDefinitionResult classDeclaration)
        {
            if (definition == null)
            {
                throw new System.ArgumentNullException("definition");
            }
            if (valueType == null)
            {
                throw new System.ArgumentNullException("classType");
            }

            ((IClassRegistrar<Definition>)definition).Configure(valueType, (ClassBuilder classBuilder) => builder?.Invoke(classBuilder), out classDeclaration);
        }

        /// <summary>
        /// When the resolved path is null or empty, the file is added directly under fileName with
        /// the builder as given, and fileDeclaration comes from that AddCustomFile call.
        /// </summary>
        public void AddFile(Definition definition, string fileName, string? outputPath, AngularOptions? options, System.Action<ExtractedItem> builder, out TypeDescriptor fileDeclaration)
        {
            if (definition == null)
            {
                throw new System.ArgumentNullException("definition");
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new System.ArgumentException("File name cannot be null or empty", "fileName");
            }

            var path = ResolveFilePath(outputPath ?? fileName, false, options);
            if (!string.IsNullOrEmpty(path))
            {
                TypeDescriptor? result = null;
                ((IFileBuilder<Definition>)definition).AddCustomFile(path, (Definition doc) => ((IFileBuilder<Definition>)doc).AddCustomFile(fileName, builder, out result));
                fileDeclaration = result!;
                return;
            }

            ((IFileBuilder<Definition>)definition).AddCustomFile(fileName, builder, out fileDeclaration);
        }

        private string? ResolveFilePath(string typeName, bool includeExtension, AngularOptions? options)
        {
            return null;
        }
    }
}
