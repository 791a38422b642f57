#nullable enable
using System;
using System.Reflection;

namespace Builders
{
    /// <summary>
    /// One component of an entry (a constructor-like parameter): its type, name, whether it is
    /// optional, and its decorators.
    /// </summary>
    internal class ComponentDefinition : ParameterInfo
    {
        private readonly bool isOptional;

        public ComponentDefinition(Type type, string name, bool optional, params string[] decorators)
        {
            ClassImpl = type;
            NameImpl = name;
            isOptional = optional;
            Decorators = decorators ?? Array.Empty<string>();
        }

        public string[] Decorators { get; }

        public override ParameterAttributes Attributes => isOptional ? ParameterAttributes.Optional : ParameterAttributes.None;
    }
}
