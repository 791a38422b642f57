/*
 * Turns a list of types into import-style lines for one member by rendering one request per type
 * and merging the results. Lines are deduplicated across all types by their trimmed text, but the
 * first-seen untrimmed line is what gets written, so output order follows the input list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking;

internal class TypeDocumentFormatter : ITypeFormatter {
    private readonly ILogSink _logSink;
    private readonly IFileNameBuilder _fileNameBuilder;
    private readonly IExtensionProvider _extensionProvider;

    public TypeDocumentFormatter(ILogSink logSink, IFileNameBuilder fileNameBuilder, IExtensionProvider extensionProvider) {
        _logSink = logSink;
        _fileNameBuilder = fileNameBuilder;
        _extensionProvider = extensionProvider;
    }

    public string Format(List<Type> types, string memberName) {
        var outputLines = new List<string>();
        var seenLines = new HashSet<string>();

        types.ForEach(type => {
            var name = _logSink.GetConventionName(type);
            var fileName = _fileNameBuilder.BuildPath(memberName, type);
            var hasAlias = _logSink.IsGenericRegistered(type);
            var names = new List<string>();
            var entries = new List<ImportSpecifier>();

            // When the log sink reports the type as a registered generic, the import carries an
            // indexed alias and the line reads "name as alias". Otherwise the alias is null and
            // only the name is listed.
            if (hasAlias) {
                var alias = _logSink.GenerateIndexedName(type);
                names.Add(name + " as " + alias);
                var entry = new ImportSpecifier();
                entry.Name = name;
                entry.Alias = alias;
                entries.Add(entry);
            } else {
                names.Add(name);
                var entry = new ImportSpecifier();
                entry.Name = name;
                entry.Alias = null;
                entries.Add(entry);
            }

            var request = new RenderRequest();
            request.Lines = names;
            request.Imports = entries;
            request.Source = fileName;
            request.Name = memberName;
            request.IsDefault = false;

            var rendered = _extensionProvider.ResolveName(request);
            if (!string.IsNullOrEmpty(rendered)) {
                // Splitting on both carriage return and newline with RemoveEmptyEntries drops the
                // blank entries that CRLF output would leave. For example, two types that both
                // render "import X" produce that line once.
                foreach (var renderedLine in rendered.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)) {
                    var trimmed = renderedLine.Trim();
                    if (!string.IsNullOrEmpty(trimmed) && !seenLines.Contains(trimmed)) {
                        outputLines.Add(renderedLine);
                        seenLines.Add(trimmed);
                    }
                }
            }
        });

        // Every kept line is written with AppendLine, so an empty type list returns an empty
        // string.
        var stringBuilder = new StringBuilder();
        foreach (var outputLine in outputLines) {
            stringBuilder.AppendLine(outputLine);
        }
        return stringBuilder.ToString();
    }
}
