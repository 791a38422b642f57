/*
 * Wraps a known-type rule set and forwards every rule query to it, but also registers each known
 * type with the project context whenever its name is looked up. Owner-aware naming goes to the
 * wrapped rules only when they also implement IOwnerTypeNameProvider; otherwise the given name is
 * returned unchanged.
 */
#nullable enable
using Annotations;
using App.Extensions;
using App.Files;

namespace OpenApiReact
{
	internal class TypeNameResolver : NameProviderBase, IKnownTypeRules, IOwnerTypeNameProvider
    {
        private readonly IKnownTypeRules knownTypeRules;
        private readonly IProjectContext projectContext;
        private readonly IOwnerTypeNameProvider? ownerTypeNameProvider;

        public TypeNameResolver(
            IKnownTypeRules knownTypeRules,
			IProjectContext projectContext)
        {
            this.knownTypeRules = knownTypeRules;
            this.projectContext = projectContext;
            // The as cast leaves this null when the rules lack the owner interface, and the
            // owner-aware GetTypeName depends on that.
            this.ownerTypeNameProvider = knownTypeRules as IOwnerTypeNameProvider;
        }

        public string GetTypeName(System.Type type)
        {
            // Registration happens only here, on name lookup, so calling IsKnownType alone never
            // records a type.
            if (this.knownTypeRules.IsKnownType(type))
            {
                this.projectContext.Register(type);
            }
            return this.knownTypeRules.GetTypeName(type);
        }

        public bool RequiresInitialization(System.Type type)
        {
            return this.knownTypeRules.RequiresInitialization(type);
        }

        public bool IsKnownType(System.Type type)
        {
            return this.knownTypeRules.IsKnownType(type);
        }

        public bool IsNumeric(System.Type type)
        {
            return this.knownTypeRules.IsNumeric(type);
        }

		public System.ValueTuple<string, string> GetCollectionBrackets()
        {
            return this.knownTypeRules.GetCollectionBrackets();
        }

		public System.ValueTuple<string, string> GetDictionaryBrackets()
        {
            return this.knownTypeRules.GetDictionaryBrackets();
        }

        public string GetDictionarySeparator()
        {
            return this.knownTypeRules.GetDictionarySeparator();
        }

		public System.ValueTuple<string, string> GetGenericBrackets()
        {
            return this.knownTypeRules.GetGenericBrackets();
        }

        public string GetTypeName(string name, System.Type type, System.Type? ownerType)
        {
            // Falls back to the given name both when no provider exists and when the provider
            // returns null.
            return ownerTypeNameProvider?.GetTypeName(name, type, ownerType) ?? name;
        }
    }
}
