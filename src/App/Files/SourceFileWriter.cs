/*
 * Builds the full text of one generated source file from a model's items. Each item is formatted,
 * and an ambiguity check runs after the first pass. When it reports clashes, every item is
 * formatted a second time. A header is then put in front: an optional extension line, the import
 * lines, imports found in the body, and rendered declarations. The body comes last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using Annotations;

using App.Extensions;

namespace App.Files
{
    internal class SourceFileWriter
    : INameProvider
    {
        private readonly IDeclarationRenderer declarationRenderer;
        private readonly IMemberFormatter memberFormatter;
        private readonly IAmbiguityChecker ambiguityChecker;
        private readonly ITypeListSource typeListSource;
        private readonly IImportFormatter importFormatter;
        private readonly IDeclarationFormatter declarationFormatter;
        private readonly ISourceCustomizer? sourceCustomizer;
        private readonly Annotations.ILogger logger;
        private readonly IExtensionProvider extensionProvider;
        private readonly IInterfaceSource interfaceSource;
        private readonly IMemberTransformer memberTransformer;

        public SourceFileWriter( IDeclarationRenderer declarationRenderer, IMemberFormatter memberFormatter, IAmbiguityChecker ambiguityChecker, ITypeListSource typeListSource, IImportFormatter importFormatter, IDeclarationFormatter declarationFormatter, Annotations.ILogger logger, IExtensionProvider extensionProvider, IInterfaceSource interfaceSource, IMemberTransformer memberTransformer )
        {
            this.declarationRenderer = declarationRenderer;
            this.memberFormatter = memberFormatter;
            this.ambiguityChecker = ambiguityChecker;
            this.typeListSource = typeListSource;
            this.importFormatter = importFormatter;
            this.declarationFormatter = declarationFormatter;
            // The customizer is the declaration formatter itself when it also implements
            // ISourceCustomizer; otherwise it is null and the customization step is skipped.
            this.sourceCustomizer = declarationFormatter as ISourceCustomizer;
            this.logger = logger;
            this.extensionProvider = extensionProvider;
            this.interfaceSource = interfaceSource;
            this.memberTransformer = memberTransformer;
        }

        public string WriteSourceFile( CodeItem model )
        {
            // The declaration formatter is finished before any member is formatted or any
            // declaration is rendered.
            declarationFormatter.Finish();
            var output = new StringBuilder();
            int memberCount = model.Items.Count;
            string @namespace = model.GetNamespace() ?? string.Empty;
            // Known types start from the resolved interface types; each bundle then adds its
            // non-null types that are not yet in the list, so no type appears twice.
            List<Type> knownTypes = System.Linq.Enumerable.ToList(this.interfaceSource.ResolvedTypes);
            foreach(var item in model.Items)
            {
                if(item is Bundle bundle && bundle.GetTypes() != null)
                {
                    foreach(var knownType in System.Linq.Enumerable.Where(bundle.GetTypes(), candidate => candidate != null && !knownTypes.Contains( candidate )))
                    {
                        knownTypes.Add( knownType );
                    }
                }
            }

            // Writes every item in model order through three steps: signature formatting, custom
            // file-type-name replacement, and optional customization. A blank line goes between
            // items but not after the last; with three items, blank lines follow the first and the
            // second.
            void AppendMembers()
            {
                int lastIndex = memberCount - 1;
                for(int index = 0; index < memberCount; index++)
                {
                    var member = model.Items[index];
                    string text = memberFormatter.FormatSignature( member, true, true );
                    text = memberTransformer.ReplaceCustomFileTypeName( text, model );
                    if(sourceCustomizer != null)
                    {
                        text = sourceCustomizer.Customize( text, @namespace, knownTypes );
                    }

                    output.AppendLine( text );
                    if( lastIndex > index )
                    {
                        output.AppendLine();
                    }
                }
            }

            AppendMembers();
            // A null target means no type is left out of the clash groups; when the checker
            // reports clashes, the first pass is discarded and all items are formatted again.
            if(ambiguityChecker.ResolveAmbiguousNames( null! ))
            {
                output = new StringBuilder();
                AppendMembers();
            }

            var header = new StringBuilder();
            // The extension line is written only when the logger asks for a header and the
            // provider returns a non-empty name; the optional blank line depends on both.
            if(logger.EmitHeader())
            {
                string headerNamespace = model.GetNamespace() ?? string.Empty;
                string extension = extensionProvider.ResolveName( headerNamespace );
                if( !string.IsNullOrEmpty( extension ) )
                {
                    header.AppendLine( extension );
                    if( logger.BlankLineAfterHeader() )
                    {
                        header.AppendLine();
                    }
                }
            }

            var types = typeListSource.GetDistinctTypes();
            var imports = importFormatter.GetImports( types );
            bool hasImports = System.Linq.Enumerable.Any( imports );
            foreach(var import in imports)
            {
                header.AppendLine( import );
            }

            string declarations = declarationRenderer.Render( model );
            bool hasDeclarations = !string.IsNullOrEmpty( declarations );
            string body = output.ToString();
            // Imports found in the formatted body are added only when the type-based list lacks
            // them, so a line already present is not repeated.
            foreach(var bodyImport in importFormatter.ExtractImports( body ))
            {
                if(!imports.Contains( bodyImport ))
                {
                    header.AppendLine( bodyImport );
                }
            }

            if( hasDeclarations )
            {
                header.Append( declarations );
            }

            // The blank separator counts only type-based imports and rendered declarations;
            // imports taken from the body alone do not cause it.
            if(( hasImports || hasDeclarations ) && logger.BlankLineAfterImports())
            {
                header.AppendLine();
            }

            // The final order is header lines, imports, body imports, declarations, optional blank
            // line, then the body.
            header.Append( output );
            return header.ToString();
        }
    }
}
