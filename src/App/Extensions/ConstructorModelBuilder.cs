/*
 * Builds a constructor model for a type. It returns null when the constructor lookup yields no
 * parameters or the type is an interface. Otherwise it collects parameter descriptors from the
 * member provider, super-call text from the body builder, and documentation lines from the
 * documentation provider. ParseSuperCall then extracts the argument list from that text and pairs
 * each argument with the base type's constructor parameter at the same position. The result is a
 * ConstructorContext at indent level 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Annotations;

namespace App.Extensions;

class ConstructorModelBuilder
{
    private readonly IConstructorLookup _constructorLookup;
    private readonly IMemberProvider _memberProvider;
    private readonly IConstructorBodyBuilder _bodyBuilder;
    private readonly DocumentationProvider _documentationProvider;
    private readonly ITypeNameMapper _typeNameMapper;

    public ConstructorModelBuilder(
        IConstructorLookup constructorLookup,
        IMemberProvider memberProvider,
        IConstructorBodyBuilder bodyBuilder,
        DocumentationProvider documentationProvider,
        ITypeNameMapper typeNameMapper)
    {
        _constructorLookup = constructorLookup;
        _memberProvider = memberProvider;
        _bodyBuilder = bodyBuilder;
        _documentationProvider = documentationProvider;
        _typeNameMapper = typeNameMapper;
    }

    public ConstructorContext? BuildConstructorModel(Type type)
    {
        if (!_constructorLookup.GetConstructorParameters(type).Any() || type.IsInterface)
            return null;

        // OrderBy on a bool puts required parameters (false) before optional ones, and because
        // OrderBy is stable the source order is kept within each group.
        var parameters = _memberProvider.GetParameterDescriptors(type).OrderBy(a => a.IsOptional).ToArray();
        var descriptors = new List<ParameterDescriptor>();
        for (var i = 0; i < parameters.Length; i++)
        {
            var parameter = parameters[i];
            var typeName = _typeNameMapper.FormatType(parameter.Type);
            descriptors.Add(new ParameterDescriptor
            {
                Name = parameter.Name,
                TypeName = typeName,
                Modifier = parameter.Modifier ?? string.Empty,
                IsNullable = parameter.IsNullable,
                IsOptional = parameter.IsOptional,
                Modifiers = parameter.Decorators?.ToArray() ?? Array.Empty<string>()
            });
        }

        // Item1 is the generated super-call text. Leading newlines, carriage returns, spaces and
        // tabs are stripped, so "\n\r  super();" becomes "super();" before the regex sees it.
        var body = (_bodyBuilder.BuildSuperCall(type).Item1 ?? string.Empty).TrimStart('\n', '\r', ' ', '\t');
        var superCall = ParseSuperCall(body, type);
        var documentation = _documentationProvider.GenerateAssignments(type);
        var docLines = new List<DocLine>();
        if (!string.IsNullOrEmpty(documentation))
        {
            // Splitting on both line endings, trimming, and dropping blanks turns "a\r\n\n  b"
            // into two doc lines, "a" and "b".
            var lines = documentation!.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Trim())
                .Where(line => !string.IsNullOrEmpty(line));
            foreach (var line in lines)
                docLines.Add(new DocLine { Text = line });
        }

        return new ConstructorContext
        {
            Name = type.Name,
            Parameters = descriptors,
            Body = body,
            Container = superCall,
            DocLines = docLines,
            Indent = 1
        };
    }

    private ItemContainer? ParseSuperCall(string body, Type type)
    {
        if (string.IsNullOrEmpty(body))
            return null;

        // The lazy group captures up to the first closing parenthesis, so "super(a, b);" yields
        // "a, b" in group 1.
        var match = Regex.Match(body, "super\\((.*?)\\);?");
        if (!match.Success)
            return null;

        var argumentText = match.Groups[1].Value.Trim();
        var arguments = new List<SuperArgument>();
        // A bare "super()" gives a container with no items, which differs from null, the result
        // when no super call is found.
        if (string.IsNullOrEmpty(argumentText))
            return new ItemContainer { Items = arguments };

        var values = argumentText.Split(',').Select(value => value.Trim()).ToList();
        // This check runs only after the empty-argument case, so a missing base type matters only
        // when arguments were written.
        if (type.BaseType == null)
            return null;

        var baseParameters = _constructorLookup.GetConstructorParameters(type.BaseType).ToList();
        // Pairing stops at the shorter list, so three values against two base parameters give two
        // arguments, matched by position.
        for (var i = 0; i < values.Count && i < baseParameters.Count; i++)
        {
            arguments.Add(new SuperArgument
            {
                Name = values[i],
                Type = baseParameters[i].ParameterType
            });
        }
        return new ItemContainer { Items = arguments };
    }
}
