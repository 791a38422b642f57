using System;
using System.Collections.Generic;
using Annotations;

namespace App.PropertyTracking
{
    /// <summary>
    /// Maps the CLR types that have a TypeScript counterpart. Nullable types are read as their
    /// underlying type; collections and dictionaries are written with Array and Record brackets.
    /// </summary>
    internal class KnownTypeRules : IKnownTypeRules
    {
        private static readonly HashSet<Type> NumericTypes = new HashSet<Type>
        {
            typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal)
        };

        private static readonly Dictionary<Type, string> Names = new Dictionary<Type, string>
        {
            { typeof(string), "string" }, { typeof(char), "string" }, { typeof(Guid), "string" },
            { typeof(TimeSpan), "string" }, { typeof(byte[]), "string" }, { typeof(bool), "boolean" },
            { typeof(DateTime), "Date" }, { typeof(DateTimeOffset), "Date" }, { typeof(object), "any" }
        };

        public bool IsKnownType(Type type)
        {
            var actual = Unwrap(type);
            return Names.ContainsKey(actual) || NumericTypes.Contains(actual);
        }

        public string GetTypeName(Type type)
        {
            var actual = Unwrap(type);
            if (Names.TryGetValue(actual, out var name))
                return name;
            return NumericTypes.Contains(actual) ? "number" : actual.Name;
        }

        /// <summary>
        /// Dates are objects in TypeScript, so a Date member is created with its owner.
        /// </summary>
        public bool RequiresInitialization(Type type)
        {
            var actual = Unwrap(type);
            return actual == typeof(DateTime) || actual == typeof(DateTimeOffset);
        }

        public bool IsNumeric(Type type) => NumericTypes.Contains(Unwrap(type));

        public (string, string) GetCollectionBrackets() => ("Array<", ">");

        public (string, string) GetDictionaryBrackets() => ("Record<", ">");

        public string GetDictionarySeparator() => ", ";

        public (string, string) GetGenericBrackets() => ("<", ">");

        private static Type Unwrap(Type type) => Nullable.GetUnderlyingType(type) ?? type;
    }
}
