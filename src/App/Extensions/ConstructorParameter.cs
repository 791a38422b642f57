using System;

namespace App.Extensions
{
    /// <summary>
    /// One parameter of a generated constructor: its modifier ("public", "protected" or empty),
    /// nullability, optionality, name, type and decorators.
    /// </summary>
    internal class ConstructorParameter
    {
        public ConstructorParameter(string modifier, bool isNullable, bool isOptional, string name, Type type, string[] decorators)
        {
            Modifier = modifier;
            IsNullable = isNullable;
            IsOptional = isOptional;
            Name = name;
            Type = type;
            Decorators = decorators;
        }

        public string Modifier { get; }

        public bool IsNullable { get; }

        public bool IsOptional { get; }

        public string Name { get; }

        public Type Type { get; }

        public string[] Decorators { get; }
    }
}
