/*
 * Turns a Type into display text, writing arrays, the four list interfaces and the two dictionary
 * types with caller-supplied bracket pairs and leaving every other type to a name-resolver
 * callback. Format builds a FormatOptions value and hands it to FormatArgument for each element or
 * generic argument. FormatArgument calls back into Format when that argument is itself list-like,
 * so nested collections are wrapped recursively. The optional decorator runs on each plain name
 * and on each nested collection's composed text.
 */
using System;
using System.Collections.Generic;

namespace Annotations
{
    internal static class TypeNameFormatter
    {
        /// <summary>
        /// Same test as IsListLikeType: byte[] counts as a scalar, and only these six generic
        /// definitions count, so types such as HashSet&lt;T&gt; return false.
        /// </summary>
        public static bool IsCollectionType(Type type)
        {
            if (type.IsArray && type != typeof(byte[]))
            {
                return true;
            }
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                return definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(IEnumerable<>) || definition == typeof(ICollection<>) || definition == typeof(Dictionary<,>) || definition == typeof(IDictionary<,>);
            }
            return false;
        }
        
        /// <summary>
        /// Example, with a resolver that returns type.Name: Dictionary&lt;string,int&gt; as an
        /// argument is list-like, so it becomes "{String, Int32}" via Format and is then decorated
        /// as a whole.
        /// </summary>
        private static string FormatArgument(Type type, ref FormatOptions options)
        {
            string resolvedName = options.NameResolver(type);
            string name = IsListLikeType(type) ? Format(type, options.NameResolver, options.ArraySyntax, options.DictionarySyntax, options.TypeNameDecorator, options.Separator) : resolvedName;
            if (options.TypeNameDecorator == null)
            {
                return name;
            }
            return options.TypeNameDecorator(type, name);
        }
        
        /// <summary>
        /// The outer collection's wrapped text is never passed to the decorator here; only plain
        /// names and nested collections are.
        /// </summary>
        public static string Format(Type type, Func<Type, string> nameResolver, ValueTuple<string, string> arraySyntax, ValueTuple<string, string> dictionarySyntax, Func<Type, string, string> typeNameDecorator = null, string separator = ", ")
        {
            FormatOptions options = new FormatOptions
            {
                NameResolver = nameResolver,
                ArraySyntax = arraySyntax,
                DictionarySyntax = dictionarySyntax,
                TypeNameDecorator = typeNameDecorator,
                Separator = separator
            };
            if (type.IsArray && type.GetElementType() != null)
            {
                string elementName = FormatArgument(type.GetElementType(), ref options);
                // With Item1 empty, ("", "[]") turns int[] into "Int32[]", a suffix style.
                if (string.IsNullOrEmpty(options.ArraySyntax.Item1))
                {
                    return elementName + options.ArraySyntax.Item2;
                }
                return options.ArraySyntax.Item1 + elementName + options.ArraySyntax.Item2;
            }
            else if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                // List and sequence interfaces reuse ArraySyntax, so List<int> and int[] format
                // the same under ("[", "]").
                if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(IEnumerable<>) || definition == typeof(ICollection<>))
                {
                    string itemName = FormatArgument(type.GetGenericArguments()[0], ref options);
                    return options.ArraySyntax.Item1 + itemName + options.ArraySyntax.Item2;
                }
                if (definition == typeof(Dictionary<,>) || definition == typeof(IDictionary<,>))
                {
                    Type keyType = type.GetGenericArguments()[0];
                    Type valueType = type.GetGenericArguments()[1];
                    string keyName = FormatArgument(keyType, ref options);
                    string valueName = FormatArgument(valueType, ref options);
                    // Example with ("{", "}") and ", ": IDictionary<string,int> gives "{String,
                    // Int32}".
                    return options.DictionarySyntax.Item1 + keyName + options.Separator + valueName + options.DictionarySyntax.Item2;
                }
            }
            // Reached by non-array, non-generic types and by generic types outside the six
            // definitions, such as Nullable<T>, which get no bracket syntax.
            string name = nameResolver(type);
            if (options.TypeNameDecorator == null)
            {
                return name;
            }
            return options.TypeNameDecorator(type, name);
        }
        
        internal static bool IsListLikeType(Type type)
        {
            return type.IsArray && type != typeof(byte[]) || (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(IList<>) || type.GetGenericTypeDefinition() == typeof(IEnumerable<>) || type.GetGenericTypeDefinition() == typeof(ICollection<>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>) || type.GetGenericTypeDefinition() == typeof(IDictionary<,>)));
        }

        /// <summary>
        /// Carries the settings of one Format call through every nested FormatArgument call.
        /// </summary>
        private struct FormatOptions
        {
            public Func<Type, string> NameResolver;
            public ValueTuple<string, string> ArraySyntax;
            public ValueTuple<string, string> DictionarySyntax;
            public Func<Type, string, string> TypeNameDecorator;
            public string Separator;
        }
    }
}
