/*
 * Builds an artifact item describing one generated file for a type: its text, output path, file
 * name, generation option and dependency types. Create clears the project context and generic
 * groups, generates the text, and generates it once more when the ambiguity checker returns true.
 * The path is rooted at the configured output directory when one is set and stays relative
 * otherwise.
 */
using Annotations;
using App.Extensions;
using System;
using System.IO;
using System.Linq;

namespace App.Files
{
    /// <inheritdoc />
    internal class TypeInfoFactory : ITypeDescriptorFactory
    {
        private readonly App.Extensions.ITypeNameResolver typeNameResolver;
        private readonly ITypeDocumenter typeDocumenter;
        private readonly ILogSink logSink;
        private readonly IProjectContext projectContext;
        private readonly IOutputResolver outputResolver;
        private readonly ContextRegistration contextRegistration;
        private readonly ITypeDescriptorProvider typeDescriptorProvider;
        private readonly IAmbiguityChecker ambiguityChecker;
        private readonly IExtensionProvider extensionProvider;
        /// <inheritdoc />
        public TypeInfoFactory(App.Extensions.ITypeNameResolver typeNameResolver, ITypeDocumenter typeDocumenter, ILogSink logSink, IProjectContext projectContext, IOutputResolver outputResolver, ContextRegistration contextRegistration, ITypeDescriptorProvider typeDescriptorProvider, IAmbiguityChecker ambiguityChecker, IExtensionProvider extensionProvider)
        {
            this.typeNameResolver = typeNameResolver;
            this.typeDocumenter = typeDocumenter;
            this.logSink = logSink;
            this.projectContext = projectContext;
            this.outputResolver = outputResolver;
            this.contextRegistration = contextRegistration;
            this.typeDescriptorProvider = typeDescriptorProvider;
            this.ambiguityChecker = ambiguityChecker;
            this.extensionProvider = extensionProvider;
        }

        #region Implementation of ITypeDescriptorFactory

        /// <inheritdoc />
        public ArtifactItem Create(Type type)
        {
            // Cleared before generation; the types copied into the item's dependencies at the end
            // are read from this same context.
            projectContext.Clear();
            logSink.ClearGenericGroups();
            string typePath = typeNameResolver.BuildPath(type);
            string ns = typeDocumenter.Generate(type);
            // When this returns true the text is generated a second time and the first result is
            // discarded.
            if (ambiguityChecker.ResolveAmbiguousNames(type))
            {
                ns = typeDocumenter.Generate(type);
            }

            string fileName = logSink.ResolveTypeName(type);
            string extension = extensionProvider.ResolveName(type);
            string fullFileName = fileName + extension;
            OutputPath? output = null;
            // Example: a type path "A/B/" with file "Foo.cs" gives "A\B\Foo.cs" on Windows,
            // prefixed by the output directory's full name when one is set; no separator is
            // inserted between the joined parts.
            string path = contextRegistration.OutputDirectory != null ? BuildRootedPath(typePath, fullFileName) : typePath.Replace("/", $@"{Path.DirectorySeparatorChar}") + fullFileName;
            // The option resolved for the type takes precedence; the registration default applies
            // when no node resolves or the node yields null.
            DefaultValue option = typeDescriptorProvider.ResolveNode(type)?.GetDatabaseGeneratedOption() ?? contextRegistration.GenerationDefault;
            output = outputResolver.Resolve(option, path, ns);
            ArtifactItem item = new ArtifactItem()
            {
                Label = path,
                Namespace = ns,
                Alias = fullFileName,
                ClrType = GetUnderlyingType(type),
            };
            item.Name = typePath;
            item.Kind = output;
            item.Dependencies = projectContext.Types.ToList();
            return item;
        }

        /// <summary>
        /// Types wrapped in an ItemSink report the sink's underlying type; any other type is stored
        /// as is.
        /// </summary>
        private static Type GetUnderlyingType(Type type) => type is ItemSink sink ? sink.UnderlyingType : type;

        #endregion
        
        private string BuildRootedPath(string typePath, string fileName)
        {
            return contextRegistration.OutputDirectory.FullName + typePath.Replace("/", $@"{Path.DirectorySeparatorChar}") + fileName;
        }
    }
}
