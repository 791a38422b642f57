/*
 * Adds members to an ISchemaWriter from plain type text, type references, CLR Types, array element
 * types or dictionary key and value types. The non-string overloads share one pattern. When
 * autoImport is false, the resolved type goes straight to writer.AddMember. When it is true, the
 * member type becomes the template "$placeholder | N", where N is the renderer's null type name,
 * and a callback binds the placeholder to the resolved type through IValueWriter. Array and
 * dictionary overloads first have the Definition build the composite type. The string overloads
 * send their text through RenderText, which leaves the nullable formatting to the
 * IEmitOptionsProvider.
 */
using System;
using Abstractions;
using App.Codegen;
using App.Files;
using Builders;
using ITypeReference = Builders.ITypeReference;

namespace ApiClientGeneration
{
    class TypeReferenceWriter : INullablePropertyHelper
    {
        /// <summary>
        /// The array and dictionary methods cast this to IArrayResolver&lt;Definition&gt; and
        /// IDictionaryResolver&lt;Definition&gt;, so the instance passed in must implement both or
        /// those calls throw InvalidCastException.
        /// </summary>
        private readonly Definition _definition;
        /// <summary>
        /// Supplies both the nullable rendering used by RenderText and the null type name appended
        /// in every autoImport template.
        /// </summary>
        private readonly IEmitOptionsProvider _renderer;

        public TypeReferenceWriter(Definition definition, IEmitOptionsProvider renderer)
        {
            // Both dependencies are required up front, so later calls never have to check them.
            _definition = definition ?? throw new ArgumentNullException(nameof(definition));
            _renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));
        }

        /// <summary>
        /// The second argument is forwarded unchanged to AppendNullable; the string AddInstance
        /// overloads pass their autoImport flag into it.
        /// </summary>
        public string RenderText(string type, bool isArray)
        {
            // Null or empty type text is returned without consulting the renderer.
            if (string.IsNullOrEmpty(type))
                return type;

            // Union or intersection when the text contains | or &
            var isUnionType = type.Contains(" | ") || type.Contains(" & ");
            
            // Union detection needs the spaced operators: "A | B" and "A & B" count as unions, but
            // "A|B" does not.
            return _renderer.AppendNullable(type, isArray, isUnionType);
        }

        /// <summary>
        /// Helper method to add simple type instances with import tracking (string types)
        /// </summary>
        public void AddInstance(ISchemaWriter writer, string name, string type, bool autoImport, 
            bool isOptional = false, Action<CommentBuilder> configureComment = null)
        {
            // Unlike the other overloads, this one adds no placeholder; autoImport only affects
            // how the text is rendered.
            var processedType = RenderText(type, autoImport);
            // This AddMember overload takes the type text before the member name. The nullable
            // flag and the metadata callback are always null.
            writer.AddMember(processedType, name, (bool?)null, isOptional,
                configureComment, (Action<IPropertyMetadata>)null);
        }
        
        /// <summary>
        /// Helper method to add simple type instances with import tracking (Schema types)
        /// </summary>
        public void AddInstance(ISchemaWriter writer, string name, ITypeReference schema, bool autoImport, 
            bool isOptional = false, Action<CommentBuilder> configureComment = null)
        {
            // Without autoImport the schema reference is handed to the writer unchanged.
            if (!autoImport)
            {
                writer.AddMember(schema, name, (bool?)null, isOptional,
                    configureComment, (Action<IPropertyMetadata>)null);
            }
            else
            {
                // Fetched on each call rather than cached, so the writer always uses the
                // renderer's current value.
                var importExpression = _renderer.GetNullTypeName();
                // If the null type name were N, the member type would read "$type | N", and the
                // lambda later substitutes the schema for "$type".
                writer.AddMember(name, "$type | " + importExpression,
                    (IValueWriter valueWriter) => valueWriter.AddPlaceholder("$type", schema),
                    (bool?)null, isOptional, configureComment, (Action<IPropertyMetadata>)null);
            }
        }

        /// <summary>
        /// Helper method to add simple type instances with import tracking (Type types)
        /// </summary>
        public void AddInstance(ISchemaWriter writer, string name, Type type, bool autoImport, 
            bool isOptional = false, Action<CommentBuilder> configureComment = null)
        {
            if (!autoImport)
            {
                // Passes the CLR Type itself; how it is turned into text is up to the writer.
                writer.AddMember(type, name, (bool?)null, isOptional,
                    configureComment, (Action<IPropertyMetadata>)null);
            }
            else
            {
                var importExpression = _renderer.GetNullTypeName();
                // Same template as the schema overload, but the placeholder is bound to the CLR
                // Type instead of a type reference.
                writer.AddMember(name, "$type | " + importExpression,
                    (IValueWriter valueWriter) => valueWriter.AddPlaceholder("$type", type),
                    (bool?)null, isOptional, configureComment, (Action<IPropertyMetadata>)null);
            }
        }

        /// <summary>
        /// Helper method to add simple type instances with import tracking (string types with configure method)
        /// </summary>
        public void AddInstance(ISchemaWriter writer, string name, string type, bool autoImport, 
            Action<IValueWriter> configureMethod, bool isOptional = false, Action<CommentBuilder> configureComment = null)
        {
            // Here the caller's configureMethod binds any placeholders that the type text
            // contains; this overload adds none of its own.
            var processedType = RenderText(type, autoImport);
            // This overload takes the name before the type text, the reverse of the string
            // overload above.
            writer.AddMember(name, processedType, configureMethod, (bool?)null, isOptional,
                configureComment, (Action<IPropertyMetadata>)null);
        }
        
        /// <summary>
        /// Helper method to add array type instances with import tracking (Schema types)
        /// </summary>
        public void AddArrayInstance(ISchemaWriter writer, string name, ITypeReference schema, bool autoImport, 
            bool isOptional = false, Action<CommentBuilder> configureComment = null)
        {
            ((IArrayResolver<Definition>)_definition).CreateArray(schema, out var arrayType);
            // The array type is built before the branch, so the Definition creates it whether or
            // not autoImport is set.
            if (!autoImport)
            {
                // The out value is cast to ITypeReference, so CreateArray must produce something
                // of that type.
                writer.AddMember((ITypeReference)arrayType, name, (bool?)null, isOptional,
                    configureComment, (Action<IPropertyMetadata>)null);
            }
            else
            {
                var importExpression = _renderer.GetNullTypeName();
                // The placeholder is named "$arrayType" rather than "$type", and the callback
                // binds it to the built array type.
                writer.AddMember(name, "$arrayType | " + importExpression,
                    (IValueWriter valueWriter) => valueWriter.AddPlaceholder("$arrayType", (ITypeReference)arrayType),
                    (bool?)null, isOptional, configureComment, (Action<IPropertyMetadata>)null);
            }
        }

        /// <summary>
        /// Helper method to add array type instances with import tracking (Type types)
        /// </summary>
        public void AddArrayInstance(ISchemaWriter writer, string name, Type type, bool autoImport, 
            bool isOptional = false, Action<CommentBuilder> configureComment = null)
        {
            ((IArrayResolver<Definition>)_definition).CreateArray(type, out var arrayType);
            if (!autoImport)
            {
                // Same as the schema-array overload, except the element type starts out as a CLR
                // Type.
                writer.AddMember((ITypeReference)arrayType, name, (bool?)null, isOptional,
                    configureComment, (Action<IPropertyMetadata>)null);
            }
            else
            {
                var importExpression = _renderer.GetNullTypeName();
                // The resulting member type text has the form "$arrayType | N", with N being the
                // null type name.
                writer.AddMember(name, "$arrayType | " + importExpression,
                    (IValueWriter valueWriter) => valueWriter.AddPlaceholder("$arrayType", (ITypeReference)arrayType),
                    (bool?)null, isOptional, configureComment, (Action<IPropertyMetadata>)null);
            }
        }

        /// <summary>
        /// Helper method to add dictionary type instances with import tracking (Type keyType with Schema valueType)
        /// </summary>
        public void AddDictionaryInstance(ISchemaWriter writer, string name, Type keyType, ITypeReference valueType, bool autoImport, 
            bool isOptional = false, Action<CommentBuilder> configureComment = null)
        {
            ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(keyType, valueType, out var dictionaryType);
            // The key type is always a CLR Type; the Definition resolves the key and value pair
            // into one dictionary type before any member is written.
            if (!autoImport)
            {
                writer.AddMember((ITypeReference)dictionaryType, name, (bool?)null, isOptional,
                    configureComment, (Action<IPropertyMetadata>)null);
            }
            else
            {
                var importExpression = _renderer.GetNullTypeName();
                // The placeholder is named "$dictionaryType" and is bound to the resolved
                // dictionary type.
                writer.AddMember(name, "$dictionaryType | " + importExpression,
                    (IValueWriter valueWriter) => valueWriter.AddPlaceholder("$dictionaryType", (ITypeReference)dictionaryType),
                    (bool?)null, isOptional, configureComment, (Action<IPropertyMetadata>)null);
            }
        }

        /// <summary>
        /// Helper method to add dictionary type instances with import tracking (Type keyType with Type valueType)
        /// </summary>
        public void AddDictionaryInstance(ISchemaWriter writer, string name, Type keyType, Type valueType, bool autoImport, 
            bool isOptional = false, Action<CommentBuilder> configureComment = null)
        {
            ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(keyType, valueType, out var dictionaryType);
            // Same flow as the overload above, with both the key and the value given as CLR Types.
            if (!autoImport)
            {
                writer.AddMember((ITypeReference)dictionaryType, name, (bool?)null, isOptional,
                    configureComment, (Action<IPropertyMetadata>)null);
            }
            else
            {
                var importExpression = _renderer.GetNullTypeName();
                // With autoImport set, the type text is "$dictionaryType | N", and the callback
                // binds the placeholder.
                writer.AddMember(name, "$dictionaryType | " + importExpression,
                    (IValueWriter valueWriter) => valueWriter.AddPlaceholder("$dictionaryType", (ITypeReference)dictionaryType),
                    (bool?)null, isOptional, configureComment, (Action<IPropertyMetadata>)null);
            }
        }
    }
}
