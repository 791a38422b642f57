/*
 * Renders a CLR type as type text for the target language. FormatType unwraps Nullable<T> and then
 * AppendType walks the type recursively. Generic collections and arrays other than byte[] use the
 * collection brackets, Dictionary and IDictionary use the dictionary brackets and separator, and
 * other generic types become a name followed by their arguments in generic brackets. Known types
 * take the rules' name, and the rest use a registered or convention name. Names can be rewritten
 * per owner type when the name provider also implements IOwnerTypeNameProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Annotations;
using App.Extensions;
using App.Files;

namespace App.PropertyTracking
{
    internal class TypeNameFormatter : ITypeNameMapper
    {
        private readonly ILogSink typeNameSource;
        private readonly IInterfaceSource interfaceSource;
        private readonly NameProviderBase nameProvider;
        private readonly IOwnerTypeNameProvider? ownerTypeNameProvider;
        private readonly Annotations.ILogger logger;

        public TypeNameFormatter(
             ILogSink typeNameSource
            , IInterfaceSource interfaceSource
            , NameProviderBase nameProvider
            , Annotations.ILogger logger
            )
        {
            this.typeNameSource = typeNameSource;
            this.interfaceSource = interfaceSource;
            this.nameProvider = nameProvider;
            this.logger = logger;
            // The cast is done once here; when the name provider lacks that interface, the field
            // stays null and names pass through unchanged.
            this.ownerTypeNameProvider = nameProvider as IOwnerTypeNameProvider;
        }

        public string FormatType(Type type)
        {
            return FormatType(type, null);
        }

        public string FormatType(Type type, Type? ownerType)
        {
            var builder = new StringBuilder();
            // Only the outer Nullable<T> is removed, so int? formats exactly like int.
            var actualType = Nullable.GetUnderlyingType(type) ?? type;
            AppendType(actualType, builder, ownerType);
            return builder.ToString();
        }

        private void AppendType(Type type, StringBuilder builder, Type? ownerType = null)
        {
            var rules = (IKnownTypeRules)nameProvider;
            var handled = false;

            // The first three branches are tried in order and each sets handled, which keeps the
            // separate chain below from appending a second name. A type claimed by
            // IsGenericCollection never reaches the dictionary branch.
            if (TypeExtensions.IsGenericCollection(type))
            {
                handled = true;
                var brackets = rules.GetCollectionBrackets();
                builder.Append(brackets.Item1);
                builder.Append(string.Join(", ", type.GetGenericArguments().Select(t => FormatType(t, ownerType))));
                builder.Append(brackets.Item2);
            }
            else if (type.IsArray && type.GetElementType() != null && type.GetElementType() != typeof(byte))
            {
                // byte[] is excluded above, so it falls through to the known-type or name lookup
                // instead of becoming a collection of byte.
                var elementType = type.GetElementType();
                handled = true;
                var brackets = rules.GetCollectionBrackets();
                builder.Append(brackets.Item1);
                builder.Append(FormatType(elementType, ownerType));
                builder.Append(brackets.Item2);
            }
            else if (IsDictionary(type))
            {
                handled = true;
                var arguments = type.GenericTypeArguments.ToList();
                var brackets = rules.GetDictionaryBrackets();
                var separator = rules.GetDictionarySeparator();
                builder.Append(brackets.Item1);
                // For Dictionary<string, int?>, this writes the formatted string type and int
                // type, joined by the rules' separator, inside the dictionary brackets. Each
                // argument goes through FormatType, which drops the Nullable wrapper.
                builder.Append(string.Join(separator, arguments.Select(t => FormatType(t, ownerType))));
                builder.Append(brackets.Item2);
            }

            if (type.IsGenericType && !handled)
            {
                var arguments = type.GenericTypeArguments.ToList();
                var name = GetTypeName(type);
                name = ApplyOwnerTypeName(name, type, ownerType);
                builder.Append(name);

                if (arguments.Any())
                {
                    builder.Append(nameProvider.GetGenericBrackets().Item1);
                }

                for (var i = 0; i < arguments.Count; i++)
                {
                    // Arguments are unwrapped here because AppendType, unlike FormatType, does not
                    // unwrap Nullable itself.
                    AppendType(Nullable.GetUnderlyingType(arguments[i]) ?? arguments[i], builder, ownerType);
                    if (i < arguments.Count - 1)
                    {
                        builder.Append(", ");
                    }
                }

                if (arguments.Any())
                {
                    builder.Append(nameProvider.GetGenericBrackets().Item2);
                }
            }
            else if (rules.IsKnownType(type) && !handled)
            {
                builder.Append(rules.GetTypeName(type));
            }
            else if (!handled)
            {
                var name = GetTypeName(type);
                name = ApplyOwnerTypeName(name, type, ownerType);
                builder.Append(name);
            }
        }

        private string GetTypeName(Type type)
        {
            // When UseFullTypeNames is off, the sink's registered name is used; otherwise its
            // convention name is used.
            if (!logger.UseFullTypeNames())
            {
                return typeNameSource.ResolveRegisteredName(type);
            }

            return typeNameSource.GetConventionName(type);
        }

        private string ApplyOwnerTypeName(string name, Type type, Type? ownerType)
        {
            if (ownerTypeNameProvider == null)
            {
                return name;
            }

            return ownerTypeNameProvider.GetTypeName(name, type, ownerType);
        }

        private static bool IsDictionary(Type type)
        {
            return type.IsGenericType
                   && (type.GetGenericTypeDefinition() == typeof(Dictionary<,>)
                       || type.GetGenericTypeDefinition() == typeof(IDictionary<,>));
        }
    }
}
