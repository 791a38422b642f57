/*
 * Assembles the text document for one type by pulling derived types, a resolved descriptor and
 * rendered extensions from injected services, then concatenating them in a fixed order. The output
 * runs: extension header, the definition built from the member lines, column names, one rendered
 * block per validator, then the formatted derived types. A missing descriptor is treated as empty
 * throughout, so only the parts that do not depend on it remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Annotations;
using App.Extensions;
using App.Files;
using Builders;

namespace App.PropertyTracking;

internal class TypeDocumentBuilder : ITypeDocumentBuilder {
    private readonly IDefinitionWriter _definitionWriter;
    private readonly App.Extensions.ITypeNameResolver _typeNameResolver;
    private readonly IDerivedTypeFinder _derivedTypeFinder;
    private readonly ITypeFormatter _typeFormatter;
    private readonly ITypeDescriptorProvider _typeDescriptorProvider;
    private readonly IExtensionProvider _extensionProvider;
    private readonly IImportFormatter _importFormatter;
    private readonly IMemberFormatter _memberFormatter;
    
    public TypeDocumentBuilder(IDefinitionWriter definitionWriter, App.Extensions.ITypeNameResolver typeNameResolver, 
                               IDerivedTypeFinder derivedTypeFinder, ITypeFormatter typeFormatter, ITypeDescriptorProvider typeDescriptorProvider,
                               IExtensionProvider extensionProvider, IImportFormatter importFormatter, IMemberFormatter memberFormatter) {
        _definitionWriter = definitionWriter;
        _typeNameResolver = typeNameResolver;
        _derivedTypeFinder = derivedTypeFinder;
        _typeFormatter = typeFormatter;
        _typeDescriptorProvider = typeDescriptorProvider;
        _extensionProvider = extensionProvider;
        _importFormatter = importFormatter;
        _memberFormatter = memberFormatter;
    }
    
    /// <summary>
    /// The finder can return the requested type itself under AllTypes generation, so it is filtered
    /// out again here before formatting.
    /// </summary>
    public string BuildTypeDocument(Type type) {
        var derivedTypes = _derivedTypeFinder.FindDerivedTypes(type)
            .Where(x => !TypeExtensions.IsEquivalentTo(type, x))
            .ToList();
        var typeStr = _typeNameResolver.BuildPath(type);
        var formattedTypes = _typeFormatter.Format(derivedTypes, typeStr);
        var resolution = _typeDescriptorProvider.ResolveNode(type);
        var columnNames = resolution?.GetColumnNames();
        var stringBuilder = new StringBuilder();

        var extension = _extensionProvider.ResolveName(typeStr);
        if (!string.IsNullOrEmpty(extension)) {
            stringBuilder.AppendLine(extension);
        }
        
        // Each ?? fallback keeps the method working when ResolveNode returns null by turning every
        // descriptor-derived list into an empty one.
        var attributeConfigs = resolution?.AttributeConfigs ?? new List<ItemSetBase>();
        var columnLines = (resolution?.ColumnMappings ?? new List<NamedPropertyEntry>())
            .Select(x => {
                var line = new ItemSetBase();
                line.SetName("property: " + x.GetTypeName() + ";");
                return line;
            }).ToList();
        var tableMappings = resolution?.TableMappings ?? new List<TemplatedPropertyEntry>();
        var tableLines = new List<ItemSetBase>();
        var memberNameLines = _derivedTypeFinder.FindMemberNames(type)
            .Select(x => {
                var line = new ItemSetBase();
                line.SetName(x);
                return line;
            }).ToList();

        // Table mappings become property lines once ReplaceItemNames has substituted their
        // template placeholders.
        foreach (var tableMapping in tableMappings) {
            var replaced = ReplaceItemNames(tableMapping.GetTypeTemplate(), tableMapping.GetTemplateReferences());
            var line = new ItemSetBase();
            line.SetName("property: " + replaced + ";");
            tableLines.Add(line);
        }

        // Column mappings feed the member list twice: once above as "property: ...;" lines, and
        // once here as bare named items built with a null second argument.
        var namedLines = (resolution?.ColumnMappings ?? new List<NamedPropertyEntry>())
            .Select(x => new ItemSetBase(x.GetTypeName(), null));

        // The member list order is attribute configs, alias member names, column property lines,
        // table property lines, then named column items. The definition writer receives them in
        // this order.
        var allStrList = attributeConfigs
                            .Concat(memberNameLines)
                            .Concat(columnLines)
                            .Concat(tableLines)
                            .Concat(namedLines).ToList();
        
        var conventions = resolution?.GetConventions() ?? new List<CodeItem>();
        var definition = _definitionWriter.WriteDefinition(typeStr, allStrList, conventions);
        
        if (!string.IsNullOrEmpty(definition)) {
            stringBuilder.Append(definition);
        }

        var validators = resolution?.GetValidators() ?? new List<PageTags>();
        var hasValidators = validators.Any();
        // Each column name goes on its own line, directly after the definition.
        if (columnNames != null && columnNames.Any()) {
            columnNames?.ForEach(x => stringBuilder.AppendLine(x));
        }
        
        if (hasValidators) {
            foreach (var item in validators) {
                var request = new RenderRequest();
                request.Source = item.GetTitle();
                request.Lines = item.GetTags();
                request.Name = typeStr;
                request.IsDefault = false;
                request.IsTypeOnly = true;
                // Each validator is rendered as a type-only, non-default request named after the
                // type path, and appended as one line per validator.
                var builtRequest = _extensionProvider.ResolveName(request);
                stringBuilder.AppendLine(builtRequest);
            }
        }

        if (!string.IsNullOrEmpty(formattedTypes)) {
            stringBuilder.Append(formattedTypes);
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Substitutes each item name found in the template, in list order, with a file-set name, the
    /// target type's name, or "any" when neither applies. Every occurrence is replaced, and later
    /// items see the text left by earlier ones. For example, template "Map&lt;K, V&gt;" with K
    /// targeting Customer and V having no target gives "Map&lt;Customer, any&gt;".
    /// </summary>
    private string ReplaceItemNames(string template, List<ItemInfo> items) {
        var result = template;
        foreach (var item in items) {
            if (result.IndexOf(item.Name, StringComparison.Ordinal) >= 0) {
                string replacement;
                if (item is FileSet fileSet) {
                    replacement = fileSet.GetName();
                } else if (item.TargetType != null) {
                    replacement = item.TargetType.Name;
                } else {
                    replacement = "any";
                }
                result = result.Replace(item.Name, replacement);
            }
        }
        return result;
    }
}
