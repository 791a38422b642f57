/*
 * Builds TypeScript source text from declaration models, returning each piece (type header,
 * heritage clause, type parameters, members, enum bodies, braces) as a separate string. No method
 * writes output or changes the writer's fields, so fragments can be produced in any order.
 * ClassifyInitializer turns an initializer text into the InitializerKind that
 * RenderPropertyDeclaration switches on to decide how the member is initialised. Several interface
 * members return fixed empty results or pass their input through unchanged.
 */
namespace App.OpenApi.Filters
{
    using Annotations;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    internal class TypeScriptDeclarationWriter : IDeclarationFormatter
    {
        private readonly IKnownTypeRules _typeMapper;
        /// <summary>
        /// Used only to turn a property's group description into a comment block above that
        /// property.
        /// </summary>
        private readonly DocFormatterBase _commentRenderer;

        public TypeScriptDeclarationWriter(IKnownTypeRules typeMapper, DocFormatterBase commentRenderer)
        {
            _typeMapper = typeMapper ?? throw new ArgumentNullException(nameof(typeMapper));
            _commentRenderer = commentRenderer ?? throw new ArgumentNullException(nameof(commentRenderer));
        }

        public string RenderTypeDeclaration(ScanOptions context)
        {
            var result = new StringBuilder();
            
            result.Append("export ");
            // The checks run in order and the first true flag wins. For example, IncludeNested and
            // IncludeAbstract both true gives "export interface", and all flags false gives
            // "export class".
            if (context.IncludeNested)
                result.Append("interface");
            else if (context.IncludeAbstract)
                result.Append("abstract class");
            else if (context.IncludeInterfaces)
                result.Append("enum");
            else
                result.Append("class");
            
            // A non-null NameSuffix replaces NamePrefix, even when it is empty; NamePrefix is used
            // only when NameSuffix is null.
            result.Append($" {context.NameSuffix ?? context.NamePrefix}");
            
            return result.ToString();
        }

        public string RenderHeritageClause(RuleOptions context)
        {
            var result = new StringBuilder();
            
            // With IsEnabled, RulePattern "Base" and Tags [A, B], the result is " extends Base
            // implements A, B". With IsEnabled false, RulePattern is ignored and the tags follow
            // "extends", giving " extends A, B". An empty result means neither part applied.
            if (context.IsEnabled && !string.IsNullOrEmpty(context.RulePattern))
            {
                result.Append($" extends {context.RulePattern}");
            }
            
            if (context.Tags != null && context.Tags.Any())
            {
                var keyword = context.IsEnabled ? "implements" : "extends";
                result.Append($" {keyword} {string.Join(", ", context.Tags)}");
            }
            
            return result.ToString();
        }

        /// <summary>
        /// Output order is: each decorator on its own line, then an optional comment block, then
        /// the member line ending in a semicolon.
        /// </summary>
        public string RenderPropertyDeclaration(PropertyDefinition context)
        {
            var result = new StringBuilder();
            
            // Decorators
            if (context.Decorators != null && context.Decorators.Any())
            {
                foreach (var decorator in context.Decorators)
                {
                    result.AppendLine(decorator);
                }
            }
            
            // Comments
            if (context.Group != null && !string.IsNullOrWhiteSpace(context.Group.Description))
            {
                var comment = _commentRenderer.FormatComment(context.Group.Description, context.PropertyName);
                result.AppendLine(comment);
            }
            
            // Modifiers
            if (context.IsOverride)
                result.Append("override ");
            
            result.Append(context.PropertyName);
            
            // Type
            var typeString = context.TypeName;
            // Collection types are re-rendered as Array<...> or Record<...>. This needs both
            // PropertyType and TypeNameFormatter; otherwise TypeName is used unchanged.
            if (context.PropertyType != null && context.TypeNameFormatter != null && Annotations.TypeNameFormatter.IsCollectionType(context.PropertyType))
            {
                // Arrays render as Array<T> and maps as Record<K, V>, with ", " between type
                // arguments.
                typeString = Annotations.TypeNameFormatter.Format(context.PropertyType, context.TypeNameFormatter, ("Array<", ">"), ("Record<", ">"), null, ", ");
            }
            
            // Output the property with initialization
            if (context.HasInitializer && context.InitializerKind != InitializerKind.None)
            {
                switch (context.InitializerKind)
                {
                    case InitializerKind.EmptyObject:
                        // Wenn er bereits "new" enthält, verwenden wir ihn direkt
                        if (typeString.StartsWith("new "))
                        {
                            result.Append($" = {typeString}");
                        }
                        else
                        {
                            result.Append($" = new {typeString}()");
                        }
                        break;
                    case InitializerKind.EmptyArray:
                        // Für Arrays verwenden wir den typeString wie er ist
                        if (typeString.StartsWith("new "))
                        {
                            result.Append($" = {typeString}");
                        }
                        else
                        {
                            result.Append($" = new {typeString}()");
                        }
                        break;
                    case InitializerKind.EmptyDictionary:
                        // The dictionary kind keeps the annotation, because an empty object
                        // literal carries no type, for example "map: Record<string, number> =
                        // {};".
                        result.Append($": {typeString} = {{}}");
                        break;
                    case InitializerKind.CustomValue:
                        // When InitializerValue is null, the type text itself becomes the
                        // initializer.
                        var propertyValue = context.InitializerValue ?? typeString;
                        result.Append($" = {propertyValue}");
                        break;
                }
            }
            else
            {
                // Standard handling for non-initialized properties
                if (context.IsOptional)
                {
                    // For example, "name?: string;" for an optional member. Interface members that
                    // are required get neither marker, so they render as "name: string;".
                    result.Append("?");
                }
                else if (!context.IsInterface)  // Only add ! to a required member of a class
                {
                    result.Append("!");
                }
                
                result.Append($": {typeString}");
            }
            
            // Added on both paths, so every declaration ends with exactly one semicolon.
            result.Append(";");
            
            return result.ToString();
        }

        public string RenderOptionalName(string type)
        {
            // Appends "?" to the type text itself, for example "Foo" becomes "Foo?".
            return type + "?";
        }

        public string RenderTypeParameters(TypeParameterList context)
        {
            // Returns an empty string for a null or empty list so no bare "<>" is produced.
            if (context.Names == null || !context.Names.Any())
                return string.Empty;

            var result = new StringBuilder("<");
            for (int i = 0; i < context.Names.Count; i++)
            {
                var param = context.Names[i];
                result.Append(param);

                // Constraints are looked up by parameter name. Names [T, U] with Constraints {T:
                // "object"} gives "<T extends object, U>".
                if (context.Constraints != null && context.Constraints.TryGetValue(param, out var constraint))
                {
                    result.Append($" extends {constraint}");
                }

                if (i < context.Names.Count - 1)
                    result.Append(", ");
            }
            result.Append(">");

            return result.ToString();
        }

        public string RenderGenericType(ModuleGroup context)
        {
            // A null context gives an empty string, and a group without items gives its bare name.
            if (context == null || !context.HasItems)
                return context?.Name ?? string.Empty;

            var result = new StringBuilder();
            result.Append(context.Name);
            result.Append("<");

            for (int i = 0; i < context.Items.Count; i++)
            {
                var arg = context.Items[i];
                // Each item takes one of four branches. Active with children gives "Name extends
                // A, B", with each child rendered recursively. Active without children gives just
                // the name. Inactive with children renders only its first child, recursively.
                // Inactive without children gives just the name.
                if (arg.IsActive && arg.HasChildren)
                {
                    result.Append(arg.Name);
                    result.Append(" " + "extends" + " ");
                    
                    for (int j = 0; j < arg.Children.Count; j++)
                    {
                        result.Append(RenderGenericType(arg.Children[j]));
                        if (j < arg.Children.Count - 1)
                            result.Append(", ");
                    }
                }
                else if (arg.IsActive && !arg.HasChildren)
                {
                    result.Append(arg.Name);
                }
                else if (arg.Children.Count > 0)
                {
                    result.Append(RenderGenericType(arg.Children[0]));
                }
                else
                {
                    result.Append(arg.Name);
                }

                if (i < context.Items.Count - 1)
                    result.Append(", ");
            }

            result.Append(">");
            return result.ToString();
        }


        public string RenderConstantMember(ConstantMember context)
        {
            var name = FormatPropertyName(context.Name);
            // No comma is added after the member flagged as last.
            var separator = context.IsLast ? string.Empty : ",";
            string value;

            if (context.IsStringEnum)
            {
                var enumValue = context.Value?.ToString() ?? context.Name;
                // String values use Value, or the member name when Value is null, and single
                // quotes are escaped: O'Neil becomes 'O\'Neil'.
                value = $"'{enumValue.Replace("'", "\\'")}'";
            }
            else
            {
                // A numeric member with a null Value gets 0.
                value = context.Value?.ToString() ?? "0";
            }

            return $"{name} = {value}{separator}";
        }

        /// <summary>
        /// Renders each entry the same way as RenderConstantMember, except that the enum's
        /// IsStringEnum applies to every entry, not each entry's own flag.
        /// </summary>
        public string RenderEnumBody(EnumDefinition context)
        {
            var result = new StringBuilder();
            // Indentation is a level count, not a space count: 2 gives four spaces.
            var indent = new string(' ', context.Indentation * 2);
            
            // The leading space lets the body follow a header directly, as in "export enum Color
            // {".
            result.AppendLine(" {");
            
            for (int i = 0; i < context.Entries.Count; i++)
            {
                var member = context.Entries[i];
                var name = FormatPropertyName(member.Name);
                // Commas depend on each entry's IsLast flag, not on its position, so the flags
                // must mark exactly the final entry.
                var separator = member.IsLast ? string.Empty : ",";
                string value;

                if (context.IsStringEnum)
                {
                    var enumValue = member.Value?.ToString() ?? member.Name;
                    value = $"'{enumValue.Replace("'", "\\'")}'";
                }
                else
                {
                    value = member.Value?.ToString() ?? "0";
                }

                result.Append(indent);
                result.AppendLine($"{name} = {value}{separator}");
            }
            
            result.AppendLine("}");
            return result.ToString();
        }

        public string RenderOverrideKeyword(bool isOverride)
        {
            return isOverride ? "override " : string.Empty;
        }

        public string RenderOpenBrace()
        {
            return " {";
        }

        public string RenderCloseBrace()
        {
            return "}";
        }

        public string RenderEmpty()
        {
            return string.Empty;
        }

        public string[] GetBaseTypeNames(ScanOptions context)
        {
            return Array.Empty<string>();
        }

        /// <summary>
        /// Returns None for null or empty text. Literals, object and array literals, numbers,
        /// unions, intersections and calls are returned unchanged as CustomValue; "createFoo()" is
        /// one, but "new Foo()" is not. What remains is treated as a type name and sorted into
        /// array, dictionary or object.
        /// </summary>
        public InitializerKind ClassifyInitializer(string value)
        {
            if (string.IsNullOrEmpty(value))
                return InitializerKind.None;
            
            // String literals
            if (value.StartsWith("'") || value.StartsWith("\"") || 
                // Objects/Arrays
                value.StartsWith("{") || value.StartsWith("[") ||
                // Gültige TypeScript-Literalwerte
                value == "null" || value == "undefined" || 
                value == "true" || value == "false" ||
                // Zahlen
                char.IsDigit(value[0]) ||
                // Komplexe Typen oder Funktionsaufrufe
                value.Contains(" | ") || value.Contains(" & ") || 
                (value.EndsWith(")") && !value.StartsWith("new ")))
            {
                return InitializerKind.CustomValue;
            }
            
            var typeName = value;
            // Entferne "new " und "()" falls vorhanden
            if (value.StartsWith("new "))
            {
                // Because the value starts with "new ", openParenIndex is 0. So "new
                // Array<string>()" has "()" at 17, and Substring(4, 13) gives "Array<string>".
                // "new Foo" has no "()", LastIndexOf gives -1, and the rest after "new " is used.
                var openParenIndex = value.IndexOf("new ", StringComparison.Ordinal);
                var closeParenIndex = value.LastIndexOf("()", StringComparison.Ordinal);
                
                if (closeParenIndex > openParenIndex)
                {
                    typeName = value.Substring(4, closeParenIndex - 4).Trim();
                }
                else
                {
                    typeName = value.Substring(4).Trim();
                }
            }
            
            // Arrays
            if ((typeName.Contains("Array<") || typeName.EndsWith("[]")) &&
                !typeName.StartsWith("Record<") && !typeName.StartsWith("Map<"))
            {
                return InitializerKind.EmptyArray;
            }
            
            // Dictionaries/Maps
            if (typeName.Contains("Record<") || typeName.Contains("Map<"))
            {
                return InitializerKind.EmptyDictionary;
            }
            
            // Default to empty object
            return InitializerKind.EmptyObject;
        }

        private string GetIndent(int level)
        {
            // Two spaces per level, the same formula RenderEnumBody uses; level 3 gives six
            // spaces.
            return new string(' ', level * 2);
        }

        private string FormatPropertyName(string name)
        {
            // Null or empty names are returned unchanged.
            if (string.IsNullOrEmpty(name))
                return name;

            // Wenn der Name mit einer Zahl beginnt, füge einen Unterstrich hinzu
            if (char.IsDigit(name[0]))
            {
                // The digit check comes first and returns immediately: "1st" becomes "_1st", and
                // the name is not then checked for quoting.
                return "_" + name;
            }

            // Prüfe auf Sonderzeichen oder Leerzeichen und setze dann in Anführungszeichen
            if (Regex.IsMatch(name, @"[^a-zA-Z0-9_]"))
            {
                return $"'{name}'";
            }

            return name;
        }

        public bool ShouldEmitType(Type type)
        {
            // Returns false for every type, whatever is passed in.
            return false;
        }

        public string[] GetImports()
        {
            return Array.Empty<string>();
        }

        public string[] GetDecorators()
        {
            return Array.Empty<string>();
        }

        public string MapTypeName(string typeName, Type type, List<Type> typeArguments)
        {
            // Returns the given name unchanged; type and typeArguments are not read.
            return typeName;
        }

        public IEnumerable<string> NormalizeLines(IEnumerable<string> names)
        {
            // Returns the same sequence it receives, without copying or changing any line.
            return names;
        }

        /// <summary>
        /// Does nothing, since the writer holds no buffered output to flush.
        /// </summary>
        public void Finish()
        {
        }
    }
}
