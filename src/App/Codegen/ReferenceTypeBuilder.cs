/*
 * Builds the generated body for a schema's type reference and registers it through a Definition.
 * BuildTypeReference asks the injected resolver for a type reference and falls back to a body
 * reading "unknown" when none comes back. BuildMemberReference then walks that reference
 * recursively in GenerateValidator, which returns the body text and fills a name-to-value map with
 * one "$refN" or "$unknownN" placeholder per resolved piece. Those map entries are registered as
 * placeholders while the definition builds the body. The definition is held in a field during the
 * walk, so every BuildMemberReference call overwrites it, and it must be set before
 * GenerateValidator runs.
 */
using System;
using System.Collections.Generic;
using Abstractions;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace App.Codegen
{
    internal class ReferenceTypeBuilder : IReferenceTypeBuilder
    {
        /// <summary>
        /// Converts a schema into the type-reference tree that GenerateValidator walks.
        /// </summary>
        private readonly ITypeReferenceResolver clrTypeMemberResolver;
        /// <summary>
        /// Supplies the two union member maps searched for literal names, and the array types used
        /// for referenced element types.
        /// </summary>
        private readonly ContextStore registrationData;
        /// <summary>
        /// Set by BuildMemberReference and read by the array and dictionary cases, which cast it to
        /// the resolver interfaces that create collection types.
        /// </summary>
        private Definition definition;

        /// <summary>
        /// Both dependencies are required, so a null argument throws at construction rather than at
        /// first use.
        /// </summary>
        public ReferenceTypeBuilder(ITypeReferenceResolver memberResolver, ContextStore registrationData)
        {
            this.clrTypeMemberResolver = memberResolver ?? throw new ArgumentNullException(nameof(memberResolver));
            this.registrationData = registrationData ?? throw new ArgumentNullException(nameof(registrationData));
        }

        public ExtensionResult BuildTypeReference(Definition definition, SchemaDefinition extractedType)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (extractedType == null)
            {
                throw new ArgumentNullException(nameof(extractedType));
            }

            // A null result means the schema could not be mapped, and yields a body made only of
            // the text "unknown" with no placeholders.
            Abstractions.ITypeReference memberData = this.clrTypeMemberResolver.ToTypeInfo(extractedType);
            if (memberData == null)
            {
                return this.BuildUnknownTypeBody(definition, "unknown");
            }

            return this.BuildMemberReference(definition, memberData);
        }

        public ExtensionResult BuildMemberReference(Definition definition, Abstractions.ITypeReference memberData)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (memberData == null)
            {
                throw new ArgumentNullException(nameof(memberData));
            }

            // Must be stored before GenerateValidator runs, because its array and dictionary
            // branches read this field instead of taking the definition as an argument.
            this.definition = definition;
            Dictionary<string, object> zodBodyVariables = new Dictionary<string, object>();
            // The returned text is the whole body: either a single placeholder name such as
            // "$ref1" or a literal type name passed through verbatim. Nested element entries also
            // stay in the map, so they are registered as placeholders too.
            string zodBody = this.GenerateValidator(memberData, zodBodyVariables);

            ((ITypeRegistry<Definition>)definition).Build(delegate (RootOptions document)
            {
                document.Configure(zodBody, delegate (IValueWriter statements)
                {
                    // Each entry is registered by its runtime type. The tuple form passes its
                    // descriptor as a one-element array, and a plain string passes an empty one. A
                    // value matching none of the checked types adds no placeholder.
                    foreach (System.Collections.Generic.KeyValuePair<string, object> item in zodBodyVariables)
                    {
                        if (item.Value is Builders.ITypeReference item2)
                        {
                            statements.AddPlaceholder(item.Key, item2);
                        }
                        else if (item.Value is Type item3)
                        {
                            statements.AddPlaceholder(item.Key, item3);
                        }
                        else if (item.Value is ExtensionResult item4)
                        {
                            statements.AddPlaceholder(item.Key, item4);
                        }
                        else if (item.Value is ValueTuple<string, TypeDescriptor> valueTuple)
                        {
                            statements.AddPlaceholder(item.Key, valueTuple.Item1, new TypeDescriptor[] { valueTuple.Item2 });
                        }
                        else if (item.Value is string item5)
                        {
                            statements.AddPlaceholder(item.Key, item5, Array.Empty<TypeDescriptor>());
                        }
                    }
                });
            }, out ExtensionResult result);
            return result;
        }

        private string GenerateValidator(Abstractions.ITypeReference memberData, Dictionary<string, object> bodyVariables)
        {
            if (memberData == null)
            {
                // Gives the same "unknown" text used for unmapped schemas.
                return "unknown";
            }

            switch (memberData.Kind)
            {
                case TypeReferenceKind.Reference:
                    {
                        // Names are numbered by the map's size at the moment of insertion, so they
                        // stay unique while entries are only added. Example: an array of a
                        // referenced schema first stores the element as "$ref0", then stores the
                        // array as "$ref1", and returns "$ref1".
                        string variableName = string.Format("$ref{0}", bodyVariables.Count);
                        bodyVariables[variableName] = memberData.Source;
                        return variableName;
                    }
                case TypeReferenceKind.ClrType:
                    {
                        string variableName = string.Format("$ref{0}", bodyVariables.Count);
                        // A CLR target type is stored directly and later becomes a Type
                        // placeholder.
                        bodyVariables[variableName] = memberData.TargetType;
                        return variableName;
                    }
                case TypeReferenceKind.Array:
                    if (memberData.Parent != null)
                    {
                        // The element is resolved first, so its placeholder exists in the map
                        // before the array entry takes the next number.
                        string variableName = this.GenerateValidator(memberData.Parent, bodyVariables);
                        // Indexing throws if the element came back as a literal name (a Literal
                        // member with no registered schema, or "unknown"), because that name was
                        // never added to bodyVariables.
                        object variable = bodyVariables[variableName];
                        ArrayReference validator;
                        // The array type follows the element's stored form. A type reference goes
                        // through the shared store, and the other forms go through the
                        // definition's array resolver. Anything else falls back to an array of
                        // object.
                        if (variable is Builders.ITypeReference zodType)
                        {
                            validator = this.registrationData.GetArrayType(this.definition, zodType);
                        }
                        else if (variable is Type clrType)
                        {
                            ((IArrayResolver<Definition>)this.definition).CreateArray(clrType, out validator);
                        }
                        else if (variable is ValueTuple<string, TypeDescriptor> zodTypeStatement)
                        {
                            ((IArrayResolver<Definition>)this.definition).CreateArray(zodTypeStatement.Item1, out validator);
                        }
                        else if (variable is string intrinsicTypeName)
                        {
                            ((IArrayResolver<Definition>)this.definition).CreateArray(intrinsicTypeName, out validator);
                        }
                        else
                        {
                            ((IArrayResolver<Definition>)this.definition).CreateArray(typeof(object), out validator);
                        }

                        string variableName2 = string.Format("$ref{0}", bodyVariables.Count);
                        bodyVariables[variableName2] = validator;
                        return variableName2;
                    }
                    ((IArrayResolver<Definition>)this.definition).CreateArray(typeof(object), out ArrayReference importedType);
                    string variableName3 = string.Format("$unknown{0}", bodyVariables.Count);
                    bodyVariables[variableName3] = importedType;
                    return variableName3;
                case TypeReferenceKind.Dictionary:
                    if (memberData.Child != null)
                    {
                        string variableName = this.GenerateValidator(memberData.Child, bodyVariables);
                        // Keys are always string. Only the value type follows the resolved child,
                        // chosen by the same stored-form rules as array elements.
                        object variable = bodyVariables[variableName];
                        CodeTypeReference rawTypeValidator;
                        if (variable is Builders.ITypeReference zodType)
                        {
                            ((IDictionaryResolver<Definition>)this.definition).ResolveDictionary(typeof(string), zodType, out rawTypeValidator);
                        }
                        else if (variable is Type clrType)
                        {
                            ((IDictionaryResolver<Definition>)this.definition).ResolveDictionary(typeof(string), clrType, out rawTypeValidator);
                        }
                        else if (variable is ValueTuple<string, TypeDescriptor> zodTypeStatement)
                        {
                            ((IDictionaryResolver<Definition>)this.definition).ResolveDictionary(typeof(string), zodTypeStatement.Item1, out rawTypeValidator);
                        }
                        else if (variable is string intrinsicTypeName)
                        {
                            ((IDictionaryResolver<Definition>)this.definition).ResolveDictionary(typeof(string), intrinsicTypeName, out rawTypeValidator);
                        }
                        else
                        {
                            ((IDictionaryResolver<Definition>)this.definition).ResolveDictionary(typeof(string), typeof(object), out rawTypeValidator);
                        }

                        string variableName4 = string.Format("$ref{0}", bodyVariables.Count);
                        bodyVariables[variableName4] = rawTypeValidator;
                        return variableName4;
                    }
                    ((IDictionaryResolver<Definition>)this.definition).ResolveDictionary(typeof(string), typeof(object), out CodeTypeReference importedRawType);
                    string variableName5 = string.Format("$ref{0}", bodyVariables.Count);
                    bodyVariables[variableName5] = importedRawType;
                    return variableName5;
                case TypeReferenceKind.Literal:
                    {
                        (string, TypeDescriptor) item = System.Linq.Enumerable.FirstOrDefault(registrationData.unionMembersA.Values, unionTypeSchema => unionTypeSchema.Item1 == memberData.Text);
                        (string, TypeDescriptor) item2 = System.Linq.Enumerable.FirstOrDefault(registrationData.unionMembersB.Values, zodTypeSchema => zodTypeSchema.Item1 == memberData.Text);
                        if (item.Item1 != null || item.Item2 != null)
                        {
                            string tsVariableName = string.Format("$ref{0}", bodyVariables.Count);
                            // A matched name becomes a tuple placeholder carrying the descriptor
                            // found for it.
                            bodyVariables[tsVariableName] = new ValueTuple<string, TypeDescriptor>(memberData.Text, item.Item2);
                            return tsVariableName;
                        }

                        if (item2.Item1 != null || item2.Item2 != null)
                        {
                            string zodVariableName = string.Format("$ref{0}", bodyVariables.Count);
                            bodyVariables[zodVariableName] = new ValueTuple<string, TypeDescriptor>(memberData.Text, item2.Item2);
                            return zodVariableName;
                        }

                        // An unmatched literal is returned as plain body text and gets no map
                        // entry.
                        return memberData.Text;
                    }
                default:
                    // Kinds not handled above produce the bare text "unknown".
                    return "unknown";
            }
        }

        /// <summary>
        /// Builds a body whose text is the given reason; the callback registers no placeholders.
        /// </summary>
        private ExtensionResult BuildUnknownTypeBody(Definition definition, string reason)
        {
            ((ITypeRegistry<Definition>)definition).Build(delegate (RootOptions document)
            {
                document.Configure(reason, delegate (IValueWriter statements)
                {
                });
            }, out ExtensionResult block);
            return block;
        }
    }
}
