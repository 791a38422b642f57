/*
 * Generates TypeScript alias declarations for alias-kind schemas and collects them into one custom
 * file named "alias-types". GenerateAliases filters the extracted schemas, has the definition
 * create that file, and passes each alias schema to GenerateAlias. GenerateAlias registers an emit
 * callback that writes an "export type" line, and builds names with GenerateAliasName and
 * PascalCaseWithNamingPolicy. The caller's dictionaries are shared state. aliasTypes maps display
 * names to the emitted name and the file descriptor, aliasTypeReferences maps emitted names to
 * TypeReference objects, and registeredTypes is only read to resolve "#/" references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ApiClientGeneration;
using App.Bootstrap;
using App.Codegen;
using App.OpenApi.Models;
using Builders;

namespace App.Files
{
    internal class TypeAliasGenerator
    {
        /// <summary>
        /// Returns the descriptor of the alias file, or null when no extracted schema has alias
        /// kind, because no file is created in that case.
        /// </summary>
        public TypeDescriptor GenerateAliases(
            Definition definition,
            List<SchemaDefinition> extractedTypes,
            IDictionary<string, ITypeReference> registeredTypes,
            IDictionary<string, (string, TypeDescriptor)> aliasTypes,
            IDictionary<string, ITypeReference> aliasTypeReferences,
            AngularOptions? angularOptions = null)
        {
            if (definition == null)
                throw new ArgumentNullException(nameof(definition));

            if (extractedTypes == null)
                throw new ArgumentNullException(nameof(extractedTypes));

            if (registeredTypes == null)
                throw new ArgumentNullException(nameof(registeredTypes));

            if (aliasTypes == null)
                throw new ArgumentNullException(nameof(aliasTypes));

            if (aliasTypeReferences == null)
                throw new ArgumentNullException(nameof(aliasTypeReferences));

            var aliasDefinitions = extractedTypes
                .Where(t => t.GetKind() == SchemaKind.Alias)
                .ToList();

            TypeDescriptor alias = null!;
            // aliasFile is set only inside the callback given to AddCustomFile, so the loop below
            // uses whatever that callback stored.
            ExtractedItem aliasFile = null!;

            if (aliasDefinitions.Any())
            {
                definition.AddCustomFile("alias-types", x =>
                {
                    aliasFile = x;
                }, out alias);

                foreach (var item in aliasDefinitions)
                {
                    GenerateAlias(aliasFile, item, alias, registeredTypes, aliasTypes, aliasTypeReferences);
                }
            }

            return alias;
        }

        private void GenerateAlias(
            ExtractedItem fileDefinition,
            SchemaDefinition definition,
            TypeDescriptor alias,
            IDictionary<string, ITypeReference> registeredTypes,
            IDictionary<string, (string, TypeDescriptor)> aliasTypes,
            IDictionary<string, ITypeReference> aliasTypeReferences)
        {
            // A display name that is already recorded is skipped, so duplicate schemas emit one
            // declaration.
            if (aliasTypes.ContainsKey(definition.DisplayName!))
                return;

            var name = GenerateAliasName(definition.SourceName!);

            // When another schema already produced the same alias name, this one is mapped to it
            // and nothing new is emitted. For example, "User.Id" and "User_Id" both become
            // "UserId". This check scans every entry.
            if (aliasTypes.Any(kvp => kvp.Value.Item1 == name))
            {
                aliasTypes[definition.DisplayName!] = (name, alias);
                return;
            }

            // Output is written only inside this callback. When the primitive is missing or has an
            // empty name, nothing is emitted, yet the alias is still recorded below.
            fileDefinition.Configure((IEmitArgs output) =>
            {
                if (definition.GetPrimitive() != null && !string.IsNullOrEmpty(definition.GetPrimitive().GetName()))
                {
                    string objectOfType = definition.GetPrimitive().GetName();

                    // Names starting with "#/" are schema references. A registered reference is
                    // emitted through a "$ref" placeholder bound to the registered type.
                    if (objectOfType.StartsWith("#/"))
                    {
                        if (registeredTypes.ContainsKey(objectOfType))
                        {
                            var aliasType = registeredTypes[objectOfType];
                            var content = $"export type {name} = $ref;";

                            output.Add(content, x => x.AddPlaceholder("$ref", aliasType));
                            return;
                        }

                        // An unregistered reference is named from its path.
                        // "#/components/schemas/order_item" gives "OrderItem", and any other path
                        // uses its last segment.
                        var propTypeName = objectOfType.StartsWith("#/components/schemas/")
                                        ? PascalCaseWithNamingPolicy(objectOfType.Substring("#/components/schemas/".Length))
                                        : PascalCaseWithNamingPolicy(objectOfType.Split('/').Last());

                        var aliasDefinition = $"export type {name} = {propTypeName};";
                        output.Add(aliasDefinition);
                    }
                    else
                    {
                        var aliasType = GenerateFullType(definition.GetPrimitive());
                        var aliasDefinition = $"export type {name} = {aliasType};";
                        output.Add(aliasDefinition);
                    }

                    return;
                }
            });

            // The alias is recorded after Configure, which is what lets the checks above catch
            // later duplicates.
            aliasTypes[definition.DisplayName!] = (name, alias);
            var aliasRef = new TypeReference(name, alias);
            aliasTypeReferences[name] = aliasRef;
        }

        private string GenerateFullType(PrimitiveSchema schema)
        {
            // Matching ignores case, "integer" becomes "number", and unrecognised names pass
            // through unchanged. A nullable "Integer" yields "number | null".
            string baseType = schema.GetName()?.ToLowerInvariant() switch
            {
                "string" => "string",
                "number" => "number",
                "integer" => "number",
                "boolean" => "boolean",
                "any" => "any",
                "unknown" => "unknown",
                "object" => "object",
                "void" => "void",
                "never" => "never",
                _ => schema.GetName()!
            };

            string result = baseType;
            if (schema.GetIsNullable())
                result += " | null";
            return result;
        }

        private string GenerateAliasName(string? typeName)
        {
            // A null or empty name is returned as is.
            if (string.IsNullOrEmpty(typeName))
                return typeName!;

            // A call-style name keeps its base and appends its parameter names after "By". For
            // example, "Get(id=1,name=x)" becomes "GetByIdName". When '(' is first or absent, the
            // parentheses are simply removed.
            if (typeName.Contains('(') || typeName.Contains(')'))
            {
                int parenIndex = typeName.IndexOf('(');
                if (parenIndex > 0)
                {
                    string baseTypeName = typeName.Substring(0, parenIndex);
                    var parameters = Regex.Matches(typeName.Substring(parenIndex + 1), @"(\w+)=");
                    if (parameters.Count > 0)
                    {
                        string paramNames = string.Join("", parameters
                            .Cast<Match>()
                            .Select(m => PascalCaseWithNamingPolicy(m.Groups[1].Value)));

                        typeName = baseTypeName + "By" + paramNames;
                    }
                    else
                    {
                        typeName = baseTypeName;
                    }
                }
                else
                {
                    typeName = typeName.Replace("(", "").Replace(")", "");
                }
            }

            if (typeName.Contains('.'))
            {
                // Each dotted segment is PascalCased and the results are joined. This return skips
                // the character filtering below.
                return string.Concat(typeName.Split('.').Select(PascalCaseWithNamingPolicy));
            }

            if (typeName.Contains('_'))
            {
                return PascalCaseWithNamingPolicy(typeName);
            }

            // Only letters, digits and underscores survive. A leading digit gets a "Type" prefix,
            // so "3d" becomes "Type3d", and a name left empty becomes "UnnamedType".
            typeName = Regex.Replace(typeName, @"[^a-zA-Z0-9_]", "");

            if (typeName.Length > 0 && char.IsDigit(typeName[0]))
            {
                typeName = "Type" + typeName;
            }

            if (string.IsNullOrWhiteSpace(typeName))
            {
                typeName = "UnnamedType";
            }

            if (typeName.Length > 0 && char.IsLower(typeName[0]))
            {
                return char.ToUpper(typeName[0]) + typeName.Substring(1);
            }

            return typeName;
        }

        private string PascalCaseWithNamingPolicy(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            // Splits on '_' and '-', capitalises the first letter of each part and lowercases the
            // rest. "ORDER_item" gives "OrderItem", but "userId" gives "Userid".
            var parts = value.Split(new[] { '_', '-' }, StringSplitOptions.RemoveEmptyEntries);
            // A value made only of separators, such as "__", yields no parts, so the original
            // value is kept and returned unchanged.
            if (parts.Length == 0)
            {
                parts = new[] { value };
            }

            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length > 0)
                {
                    parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1).ToLowerInvariant();
                }
            }

            return string.Join("", parts);
        }
    }
}

namespace ApiClientGeneration
{
    /// <summary>
    /// Pairs an alias name with the descriptor of the file that declares it.
    /// </summary>
    internal class TypeReference : ITypeReference
    {
        private readonly string _aliasName;
        private readonly TypeDescriptor _aliasType;
        private IDictionary<string, object> _extendedProperties;

        public string Name => _aliasName;
        public TypeDescriptor Target => _aliasType;

        public IDictionary<string, object> Metadata
        {
            get => _extendedProperties;
            set => _extendedProperties = value;
        }

        public TypeReference(string alias, TypeDescriptor type)
        {
            _aliasName = alias;
            _aliasType = type;
            // Metadata starts with two entries that flag the object as a type reference and carry
            // its name. The setter replaces the whole dictionary.
            _extendedProperties = new Dictionary<string, object>()
            {
                ["IsTypeReference"] = true,
                ["TypeName"] = alias
            };
        }
    }
}
