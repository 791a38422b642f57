/*
 * Builds the complete text of one generated file for a type. Generate first assembles the body (an
 * enum body, or braces around property lines, a constructor and attribute members), then rewrites
 * type names in it and puts a header in front: imports, the declaration from the document builder,
 * decorators, a doc comment, aliases and attribute lines. The logger's DeclarationFirst setting
 * decides whether the declaration or the imports come first. The body must exist before the header
 * because one import source reads the finished body text.
 */
using Annotations;
using App.Extensions;
using Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace App.Files
{
    internal class TypeDocumenter : ITypeDocumenter
    {
        private readonly ITypeDocumentBuilder declarationProvider;
        private readonly ITypeFilter typeFilter;
        private readonly IEnumDescriptorBuilder enumDescriptorBuilder;
        private readonly IConstructorTemplateFactory constructorTemplateFactory;
        private readonly ITypeDescriptorProvider typeDescriptorProvider;
        private readonly ITypeDeclarationWriter typeDeclarationWriter;
        private readonly IDescriptorFactory propertyFormatter;
        private readonly IMemberFormatter memberFormatter;
        private readonly IDeclarationFormatter declarationFormatter;
        private readonly IConstructorFormatter constructorFormatter;
        private readonly FormatterBase formatter;
        private readonly ITypeListSource typeListSource;
        private readonly IImportFormatter importFormatter;
        private readonly IInterfaceSource interfaceSource;
        private readonly DocFormatterBase docFormatter;
        private readonly Annotations.ILogger logger;
        private readonly IMemberTransformer memberTransformer;
        /// <inheritdoc />
        public TypeDocumenter(ITypeDocumentBuilder declarationProvider, ITypeFilter typeFilter, IEnumDescriptorBuilder enumDescriptorBuilder, IConstructorTemplateFactory constructorTemplateFactory, ITypeDescriptorProvider typeDescriptorProvider, ITypeDeclarationWriter typeDeclarationWriter, IDescriptorFactory propertyFormatter, IMemberFormatter memberFormatter, IDeclarationFormatter declarationFormatter, IConstructorFormatter constructorFormatter, FormatterBase formatter, ITypeListSource typeListSource, IImportFormatter importFormatter, IInterfaceSource interfaceSource, DocFormatterBase docFormatter, Annotations.ILogger logger, IMemberTransformer memberTransformer)
        {
            this.declarationProvider = declarationProvider;
            this.typeFilter = typeFilter;
            this.enumDescriptorBuilder = enumDescriptorBuilder;
            this.constructorTemplateFactory = constructorTemplateFactory;
            this.typeDescriptorProvider = typeDescriptorProvider;
            this.typeDeclarationWriter = typeDeclarationWriter;
            this.propertyFormatter = propertyFormatter;
            this.memberFormatter = memberFormatter;
            this.declarationFormatter = declarationFormatter;
            this.constructorFormatter = constructorFormatter;
            this.formatter = formatter;
            this.typeListSource = typeListSource;
            this.importFormatter = importFormatter;
            this.interfaceSource = interfaceSource;
            this.docFormatter = docFormatter;
            this.logger = logger;
            this.memberTransformer = memberTransformer;
        }

        #region Implementation of ITypeDocumenter

        /// <inheritdoc />
        public string Generate(Type type)
        {
            // Runs before any other formatter call in each Generate run.
            declarationFormatter.Finish();
            // The resolution may be null; every later use in this method except the enum builder
            // checks it before reading attribute configs, attributes, aliases or the navigation
            // target.
            ItemResolution resolution = typeDescriptorProvider.ResolveNode(type);
            StringBuilder body = new StringBuilder();
            string header = typeDeclarationWriter.WriteDeclaration(type);
            body.Append(header);
            // Enums take their whole body from RenderEnumBody, and the closing brace appended
            // later is skipped for them.
            if (type.IsEnum)
            {
                EnumDefinition enumDefinition = enumDescriptorBuilder.Build(type, resolution);
                body.Append(declarationFormatter.RenderEnumBody(enumDefinition));
            }
            else
            {
                body.Append(declarationFormatter.RenderOpenBrace());
                body.AppendLine();
                ConstructorTemplateData template = constructorTemplateFactory.CreateTemplate(type);
                // A null template yields an empty property list, so the name check below needs no
                // null test.
                IEnumerable<PropertyInfo> templateProperties = template?.GetProperties() ?? Array.Empty<PropertyInfo>();
                bool hasMembers = false;
                List<string> fields = new List<string>();
                // Keeps properties declared on this type itself (inherited ones are dropped),
                // whose type is not excluded, and, when a template exists and duplicates are not
                // allowed, whose name matches no template property. Example: a template with Id
                // and a class declaring Id and Name emits only Name.
                foreach (PropertyInfo property in type.GetProperties().Where(p => template == null || logger.AllowDuplicateProperties() || templateProperties.All(t => t.Name != p.Name)).Where(p => !typeFilter.IsExcluded(p.PropertyType)).Where(p => p.DeclaringType == type).ToList())
                {
                    fields.Add(propertyFormatter.FormatPropertyType(type, property));
                    hasMembers = true;
                }

                // NormalizeLines receives the whole list at once, and its result is written line
                // by line.
                foreach (string field in declarationFormatter.NormalizeLines(fields))
                {
                    body.AppendLine(field);
                }

                // With a context, the constructor counts as a member only if FormatBody returns
                // non-empty text; the template-based signature always counts.
                if (template != null && !logger.SkipConstructor())
                {
                    if (template.GetContext() != null)
                    {
                        string constructor = constructorFormatter.FormatBody(template.GetContext());
                        if (!string.IsNullOrEmpty(constructor))
                        {
                            body.AppendLine(constructor);
                            hasMembers = true;
                        }
                    }
                    else
                    {
                        body.AppendLine(memberFormatter.FormatSignatureForOwner(template.GetTemplate(), true, false, type));
                        hasMembers = true;
                    }
                }

                // Attribute configs go inside the body only when ShouldEmitType is false; when it
                // is true they are written after the closing brace instead, so with the same
                // answer both times each config lands in one of the two places.
                if (!declarationFormatter.ShouldEmitType(type) && resolution != null && resolution.AttributeConfigs.Any())
                {
                    List<Type> interfaces = interfaceSource.ResolvedTypes;
                    foreach (ItemSetBase attribute in resolution.AttributeConfigs)
                    {
                        string member = memberFormatter.FormatSignatureForOwner(attribute, true, false, type);
                        string wrapped = declarationFormatter.MapTypeName(member, type, interfaces);
                        body.Append(wrapped);
                        // A line break is added only when the mapped text lacks one, so each
                        // member ends on its own line without blank lines between members.
                        if (!wrapped.EndsWith("\n") && !wrapped.EndsWith("\r\n"))
                        {
                            body.AppendLine();
                        }

                        hasMembers = true;
                    }
                }

                // RenderEmpty may return empty text, in which case a memberless body gets nothing
                // between its braces.
                if (!hasMembers)
                {
                    string emptyBody = declarationFormatter.RenderEmpty();
                    if (!string.IsNullOrEmpty(emptyBody))
                    {
                        body.AppendLine(emptyBody);
                    }
                }
            }

            if (!type.IsEnum)
            {
                body.AppendLine(declarationFormatter.RenderCloseBrace());
            }

            // Unlike the in-body variant, these members pass false as the second formatting flag,
            // and a blank line separates them from the closing brace.
            if (declarationFormatter.ShouldEmitType(type) && resolution != null && resolution.AttributeConfigs.Any())
            {
                body.AppendLine();
                List<Type> interfaces = interfaceSource.ResolvedTypes;
                foreach (ItemSetBase attribute in resolution.AttributeConfigs)
                {
                    string member = memberFormatter.FormatSignatureForOwner(attribute, false, false, type);
                    string wrapped = declarationFormatter.MapTypeName(member, type, interfaces);
                    body.Append(wrapped);
                    if (!wrapped.EndsWith("\n") && !wrapped.EndsWith("\r\n"))
                    {
                        body.AppendLine();
                    }
                }
            }

            string code = body.ToString();
            // Only the body goes through this rewrite; the imports, declaration and attribute
            // lines added afterwards are not rewritten, and the import extraction below reads the
            // rewritten text.
            code = memberTransformer.ReplaceClassTypeName(code, type);
            StringBuilder output = new StringBuilder();
            List<string> attributeLines = new List<string>();
            List<Type> knownInterfaces = interfaceSource.ResolvedTypes;
            // Attribute lines are formatted now but written last, just before the body and after
            // any aliases.
            resolution?.GetAttributes().ForEach(attribute => attributeLines.Add(declarationFormatter.MapTypeName(memberFormatter.FormatSignatureForOwner(attribute, false, false, type), type, knownInterfaces)));
            GroupDefinition? group = null;
            // The group's description is the comment text with each referenced name replaced by
            // its formatted signature. Example: "Uses Foo" with a reference named Foo becomes
            // "Uses " followed by the signature formatted for Foo; Replace changes every
            // occurrence, including ones inside longer words.
            if (resolution?.NavigationTarget != null)
            {
                CommentConfiguration comment = resolution.NavigationTarget;
                group = new GroupDefinition()
                {
                    GroupName = comment.CommentText,
                    Registrations = comment.TemplateReferences
                };
                if (comment.TemplateReferences.Any())
                {
                    string description = comment.CommentText;
                    foreach (ItemInfo reference in comment.TemplateReferences)
                    {
                        // Each reference is wrapped in a one-item bundle named after it so it can
                        // be passed to the member formatter.
                        Bundle bundle = new Bundle();
                        bundle.SetName(reference.Name);
                        bundle.SetItems(new List<ItemInfo>() { reference });
                        description = description.Replace(reference.Name, memberFormatter.FormatSignatureForOwner(bundle, false, false, type));
                    }

                    group.Description = description;
                }
                else
                {
                    group.Description = comment.CommentText;
                }
            }

            // The include flags follow the kind of type: nested for interfaces, private for
            // classes, interfaces for enums, abstract for abstract types.
            ScanOptions options = new ScanOptions()
            {
                BaseType = type,
                Group = group,
                IncludeNested = type.IsInterface,
                IncludePrivate = type.IsClass,
                IncludeInterfaces = type.IsEnum,
                IncludeAbstract = type.IsAbstract,
                NamePrefix = type.Name,
            };
            bool hasImports = false;
            // With DeclarationFirst the declaration is written before the imports and an import
            // already present in that text is skipped; otherwise every import comes first and the
            // declaration follows.
            if (logger.DeclarationFirst())
            {
                string declaration = declarationProvider.BuildTypeDocument(type);
                if (!string.IsNullOrEmpty(declaration))
                {
                    output.Append(declaration);
                    if (logger.BlankLineAfterDeclaration())
                    {
                        // The blank line after the declaration is added only when its text
                        // contains "package " or "namespace ".
                        if (declaration.Contains("package ") || declaration.Contains("namespace "))
                        {
                            output.AppendLine();
                        }
                    }
                }

                HashSet<string> imports;
                {
                    // The HashSet merges the four import sources, so an import produced by several
                    // of them is written once. The type being written is never imported into its
                    // own file.
                    HashSet<string> collected = new HashSet<string>();
                    foreach (string import in declarationFormatter.GetBaseTypeNames(options))
                        collected.Add(import);
                    foreach (string import in declarationFormatter.GetImports())
                        collected.Add(import);
                    List<Type> types = typeListSource.GetDistinctTypes().Where(x => !App.Extensions.TypeExtensions.IsEquivalentTo(x, type)).ToList();
                    foreach (string import in importFormatter.GetImports(types))
                        collected.Add(import);
                    foreach (string import in importFormatter.ExtractImports(code))
                        collected.Add(import);
                    imports = collected;
                }
                string existing;
                {
                    existing = output.ToString();
                }
                foreach (string import in imports)
                {
                    // This is a substring test on the text written so far, so an import is skipped
                    // when the declaration contains it anywhere, not only as a whole line.
                    if (!existing.Contains(import))
                    {
                        output.AppendLine(import);
                        hasImports = true;
                    }
                }
            }
            else
            {
                HashSet<string> imports;
                {
                    HashSet<string> collected = new HashSet<string>();
                    foreach (string import in declarationFormatter.GetBaseTypeNames(options))
                        collected.Add(import);
                    foreach (string import in declarationFormatter.GetImports())
                        collected.Add(import);
                    List<Type> types = typeListSource.GetDistinctTypes().Where(x => !App.Extensions.TypeExtensions.IsEquivalentTo(x, type)).ToList();
                    foreach (string import in importFormatter.GetImports(types))
                        collected.Add(import);
                    foreach (string import in importFormatter.ExtractImports(code))
                        collected.Add(import);
                    imports = collected;
                }
                // Here nothing is checked against existing text; the set alone removes duplicates,
                // and hasImports becomes true as soon as one import is written.
                foreach (string import in imports)
                {
                    output.AppendLine(import);
                    hasImports = true;
                }

                string declaration;
                {
                    declaration = declarationProvider.BuildTypeDocument(type);
                    if (!string.IsNullOrEmpty(declaration))
                    {
                        output.Append(declaration);
                        // A non-empty declaration also sets hasImports in this branch, so the
                        // blank line after imports can follow the declaration even when no import
                        // was written.
                        hasImports = true;
                    }
                }
            }

            // Decorators follow a blank line after the imports and declaration; the blank line
            // controlled by BlankLineAfterImports is appended after these decorators, not before
            // them.
            string[] extraLines = declarationFormatter.GetDecorators();
            if (extraLines.Any())
            {
                output.AppendLine();
                foreach (string line in extraLines)
                {
                    output.AppendLine(line);
                }
            }

            if (logger.BlankLineAfterImports() && hasImports)
            {
                output.AppendLine();
            }

            // A doc comment is written only when a navigation target produced a group whose
            // description has non-whitespace text.
            if (options.Group != null && !string.IsNullOrWhiteSpace(options.Group.Description))
            {
                string docComment = docFormatter.FormatComment(options.Group.Description);
                output.AppendLine(docComment);
            }

            // Final order after the header: doc comment, aliases, attribute lines, then the
            // rewritten body.
            resolution?.GetAliases().ForEach(alias => output.AppendLine(alias));
            attributeLines.ForEach(line => output.AppendLine(line));
            output.Append(code);
            return output.ToString();
        }

        #endregion
    }
}
