#nullable enable
using Annotations;
using App.Extensions;
using App.Files;

namespace OpenApiReact
{
	/// <summary>
	/// Every other member forwards straight to the known-type rules.
	/// </summary>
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
            // Resolved once here; null when the supplied rules do not implement
            // IOwnerTypeNameProvider, which ResolveName falls back on.
            this.ownerTypeNameProvider = knownTypeRules as IOwnerTypeNameProvider;
        }

        public string GetName(System.Type type)
        {
            // The project context call runs only for types the rules mark for caching, and its
            // result is discarded, so it is made for its side effect of recording the type before
            // the rules supply the name.
            if (this.knownTypeRules.ShouldCacheType(type))
            {
                this.projectContext.GetName(type);
            }
            return this.knownTypeRules.GetName(type);
        }

        public string GetRootName()
        {
            return this.knownTypeRules.GetRootName();
        }

        public string GetAssemblyName()
        {
            return this.knownTypeRules.GetAssemblyName();
        }

        public bool ContainsName(System.Type type)
        {
            return this.knownTypeRules.ContainsName(type);
        }

        public bool ShouldCacheType(System.Type type)
        {
            return this.knownTypeRules.ShouldCacheType(type);
        }

        public bool IsNameReserved(System.Type type)
        {
            return this.knownTypeRules.IsNameReserved(type);
        }

        public bool IsOwnedType(System.Type type)
        {
            return this.knownTypeRules.IsOwnedType(type);
        }

		public System.ValueTuple<string, string> GetNamePair()
        {
            return this.knownTypeRules.GetNamePair();
        }

		public System.ValueTuple<string, string> GetKeyPair()
        {
            return this.knownTypeRules.GetKeyPair();
        }

        public string GetSourceName()
        {
            return this.knownTypeRules.GetSourceName();
        }

		public System.ValueTuple<string, string> GetQualifiedNamePair()
        {
            return this.knownTypeRules.GetQualifiedNamePair();
        }

        public string ResolveName(string name, System.Type type, System.Type? ownerType)
        {
            // When the rules object does not also implement IOwnerTypeNameProvider, or it returns
            // null, the name passes through unchanged.
            return ownerTypeNameProvider?.ResolveName(name, type, ownerType) ?? name;
        }
    }
}
