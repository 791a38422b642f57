/*
 * Adapts any T that implements the full set of T-typed builder interfaces to the Definition-typed
 * versions of those interfaces. Almost every member forwards its arguments and out parameters
 * unchanged to the wrapped _Definition, ignores any value the inner call returns, and returns
 * this, so chained calls keep going through the wrapper and callers only ever see Definition.
 * AddCustomFile with an Action<Definition> callback is the exception: it wraps each inner T passed
 * to the callback in a new DefinitionWrapper<T>. GetSchemaRoot exposes the wrapped object itself
 * instead of forwarding.
 */
namespace Schema.Fluent
{
	using App.Codegen;
	using App.CodegenRules;
	using App.OpenApi.Filters;
	using App.OpenApi.Models;
	using App.PropertyTracking;
	using Builders;

	/// <summary>
	/// The constraint makes T implement each builder interface parameterized on T, which is what
	/// lets every forwarded call compile against _Definition; the class implements the same
	/// interfaces parameterized on Definition, plus ISchemaContainer and the Definition base, which
	/// the constraint does not require of T.
	/// </summary>
	internal class DefinitionWrapper<T> : Definition, IDefinitionBase, INamedTypeBuilder<Definition>, IClassRegistrar<Definition>, GenericHost<Definition>, IObjectTypeBuilder<Definition>, IFileBuilder<Definition>, ITypeRegistry<Definition>, IMapBuilder<Definition>, IArrayResolver<Definition>, IDictionaryResolver<Definition>, ISchemaContainer
		where T : IDefinitionBase, INamedTypeBuilder<T>, IClassRegistrar<T>, GenericHost<T>, IObjectTypeBuilder<T>, IFileBuilder<T>, ITypeRegistry<T>, IMapBuilder<T>, IArrayResolver<T>, IDictionaryResolver<T>
	{
		/// <summary>
		/// The wrapped builder, set only in the constructor; every member reads it and none
		/// replaces it, so all wrappers over the same instance act on the same underlying state.
		/// </summary>
		private readonly T _Definition;

		/// <summary>
		/// Rejecting null here means no forwarding member needs its own null check.
		/// </summary>
		public DefinitionWrapper(T definition)
		{
			if (definition == null)
			{
				throw new System.ArgumentNullException("definition");
			}
			_Definition = definition;
		}

		/// <summary>
		/// The array's item type can be given as a CLR type, an existing type reference or a type
		/// name; the ArrayReference comes straight from the inner call.
		/// </summary>
		public Definition CreateArray(System.Type valueType, out ArrayReference reference) { _Definition.CreateArray(valueType, out reference); return this; }
		public Definition CreateArray(ITypeReference typeReference, out ArrayReference reference) { _Definition.CreateArray(typeReference, out reference); return this; }
		public Definition CreateArray(string valueType, out ArrayReference reference) { _Definition.CreateArray(valueType, out reference); return this; }
		/// <summary>
		/// Seven overloads accept the two dictionary types as Type, ITypeReference or string in
		/// mixed pairs; each hands back the inner call's CodeTypeReference alias unchanged.
		/// </summary>
		public Definition ResolveDictionary(System.Type valueType, System.Type targetType, out CodeTypeReference aliasReference) { _Definition.ResolveDictionary(valueType, targetType, out aliasReference); return this; }
		public Definition ResolveDictionary(ITypeReference typeReference, ITypeReference targetType, out CodeTypeReference aliasReference) { _Definition.ResolveDictionary(typeReference, targetType, out aliasReference); return this; }
		public Definition ResolveDictionary(string valueType, string targetType, out CodeTypeReference aliasReference) { _Definition.ResolveDictionary(valueType, targetType, out aliasReference); return this; }
		public Definition ResolveDictionary(System.Type valueType, ITypeReference targetType, out CodeTypeReference aliasReference) { _Definition.ResolveDictionary(valueType, targetType, out aliasReference); return this; }
		public Definition ResolveDictionary(ITypeReference typeReference, System.Type targetType, out CodeTypeReference aliasReference) { _Definition.ResolveDictionary(typeReference, targetType, out aliasReference); return this; }
		public Definition ResolveDictionary(System.Type valueType, string targetType, out CodeTypeReference aliasReference) { _Definition.ResolveDictionary(valueType, targetType, out aliasReference); return this; }
		public Definition ResolveDictionary(string valueType, System.Type targetType, out CodeTypeReference aliasReference) { _Definition.ResolveDictionary(valueType, targetType, out aliasReference); return this; }
		/// <summary>
		/// Several Configure overloads take a string or Type plus an optional delegate, so a call
		/// passing only the name, or an untyped lambda, cannot be resolved by the compiler; callers
		/// pick the overload through the delegate's parameter type or the type of the out argument.
		/// </summary>
		public Definition Configure(string valueType, System.Action<Endpoint>? builder = null) { _Definition.Configure(valueType, builder); return this; }
		public Definition Configure(string valueType, out IImplementation implementation) { _Definition.Configure(valueType, out implementation); return this; }
		/// <summary>
		/// SchemaTypeRegistrar.AddNamedType reaches this overload when given a wrapper, getting the
		/// IImplementation from the inner builder.
		/// </summary>
		public Definition Configure(string valueType, System.Action<Endpoint> builder, out IImplementation implementation) { _Definition.Configure(valueType, builder, out implementation); return this; }
		public Definition Configure(System.Type valueType, System.Action<TypeClassOptions>? builder = null) { _Definition.Configure(valueType, builder); return this; }
		public Definition Configure(System.Type valueType, out IImplementation implementation) { _Definition.Configure(valueType, out implementation); return this; }
		public Definition Configure(System.Type valueType, System.Action<TypeClassOptions> builder, out IImplementation implementation) { _Definition.Configure(valueType, builder, out implementation); return this; }
		/// <summary>
		/// These string and Type overloads register classes and yield a ClassDefinitionResult;
		/// SchemaTypeRegistrar.AddClassType lands on the Type plus Action&lt;ClassBuilder&gt; form
		/// below.
		/// </summary>
		public Definition Configure(string valueType, System.Action<StringClassOptions>? builder = null) { _Definition.Configure(valueType, builder); return this; }
		public Definition Configure(string valueType, out ClassDefinitionResult classResult) { _Definition.Configure(valueType, out classResult); return this; }
		public Definition Configure(string valueType, System.Action<StringClassOptions> builder, out ClassDefinitionResult classResult) { _Definition.Configure(valueType, builder, out classResult); return this; }
		public Definition Configure(System.Type valueType, System.Action<ClassBuilder>? builder = null) { _Definition.Configure(valueType, builder); return this; }
		public Definition Configure(System.Type valueType, out ClassDefinitionResult classResult) { _Definition.Configure(valueType, out classResult); return this; }
		public Definition Configure(System.Type valueType, System.Action<ClassBuilder> builder, out ClassDefinitionResult classResult) { _Definition.Configure(valueType, builder, out classResult); return this; }
		/// <summary>
		/// Enum registration by name or by CLR type; SchemaTypeRegistrar.AddEnumType lands on the
		/// Type plus Action&lt;EnumBuilder&gt; overload with an out result.
		/// </summary>
		public Definition AddEnum(string valueType, System.Action<StringEnumOptions>? builder = null) { _Definition.AddEnum(valueType, builder); return this; }
		public Definition AddEnum(string valueType, out EnumDefinitionResult enumResult) { _Definition.AddEnum(valueType, out enumResult); return this; }
		public Definition AddEnum(string valueType, System.Action<StringEnumOptions> builder, out EnumDefinitionResult enumResult) { _Definition.AddEnum(valueType, builder, out enumResult); return this; }
		public Definition AddEnum(System.Type valueType, System.Action<EnumBuilder>? builder = null) { _Definition.AddEnum(valueType, builder); return this; }
		public Definition AddEnum(System.Type valueType, out EnumDefinitionResult enumResult) { _Definition.AddEnum(valueType, out enumResult); return this; }
		public Definition AddEnum(System.Type valueType, System.Action<EnumBuilder> builder, out EnumDefinitionResult enumResult) { _Definition.AddEnum(valueType, builder, out enumResult); return this; }
		/// <summary>
		/// TItem is passed through to the inner generic method, so any constraint it enforces
		/// applies unchanged.
		/// </summary>
		public Definition Index<TItem>(System.Action<EnumItemOptions<TItem>>? builder = null) { _Definition.Index<TItem>(builder); return this; }
		public Definition Index<TItem>(out IImplementation implementation) { _Definition.Index<TItem>(out implementation); return this; }
		public Definition Index<TItem>(System.Action<EnumItemOptions<TItem>> builder, out IImplementation implementation) { _Definition.Index<TItem>(builder, out implementation); return this; }
		public Definition MapGeneric<TItem>(System.Action<ICollectionOptions<TItem>>? builder = null) { _Definition.MapGeneric<TItem>(builder); return this; }
		public Definition MapGeneric<TItem>(out ClassDefinitionResult classResult) { _Definition.MapGeneric<TItem>(out classResult); return this; }
		public Definition MapGeneric<TItem>(System.Action<ICollectionOptions<TItem>> builder, out ClassDefinitionResult classResult) { _Definition.MapGeneric<TItem>(builder, out classResult); return this; }
		/// <summary>
		/// The System.Enum constraint is repeated here as C# requires on an implementation, so only
		/// enum types can be registered through these overloads.
		/// </summary>
		public Definition AddEnum<TItem>(System.Action<EnumBuilder>? builder = null) where TItem : System.Enum { _Definition.AddEnum<TItem>(builder); return this; }
		public Definition AddEnum<TItem>(out EnumDefinitionResult enumResult) where TItem : System.Enum { _Definition.AddEnum<TItem>(out enumResult); return this; }
		public Definition AddEnum<TItem>(System.Action<EnumBuilder> builder, out EnumDefinitionResult enumResult) where TItem : System.Enum { _Definition.AddEnum<TItem>(builder, out enumResult); return this; }
		/// <summary>
		/// These overloads yield an IValueHolder, the input the first two MakeGeneric overloads
		/// take.
		/// </summary>
		public Definition Configure(string valueType, System.Action<StringFileOptions>? builder = null) { _Definition.Configure(valueType, builder); return this; }
		public Definition Configure(string valueType, out IValueHolder valueHolder) { _Definition.Configure(valueType, out valueHolder); return this; }
		public Definition Configure(string valueType, System.Action<StringFileOptions> builder, out IValueHolder valueHolder) { _Definition.Configure(valueType, builder, out valueHolder); return this; }
		public Definition Configure(System.Type valueType, System.Action<TypeFileOptions>? builder = null) { _Definition.Configure(valueType, builder); return this; }
		public Definition Configure(System.Type valueType, out IValueHolder valueHolder) { _Definition.Configure(valueType, out valueHolder); return this; }
		public Definition Configure(System.Type valueType, System.Action<TypeFileOptions> builder, out IValueHolder valueHolder) { _Definition.Configure(valueType, builder, out valueHolder); return this; }
		/// <summary>
		/// These overloads yield an IRecordSource, the input the last two MakeGeneric overloads
		/// take.
		/// </summary>
		public Definition Configure(string valueType, System.Action<StringDocOptions>? builder = null) { _Definition.Configure(valueType, builder); return this; }
		public Definition Configure(string valueType, out IRecordSource recordSource) { _Definition.Configure(valueType, out recordSource); return this; }
		public Definition Configure(string valueType, System.Action<StringDocOptions> builder, out IRecordSource recordSource) { _Definition.Configure(valueType, builder, out recordSource); return this; }
		public Definition Configure(System.Type valueType, System.Action<TypeDocOptions>? builder = null) { _Definition.Configure(valueType, builder); return this; }
		public Definition Configure(System.Type valueType, out IRecordSource recordSource) { _Definition.Configure(valueType, out recordSource); return this; }
		public Definition Configure(System.Type valueType, System.Action<TypeDocOptions> builder, out IRecordSource recordSource) { _Definition.Configure(valueType, builder, out recordSource); return this; }
		/// <summary>
		/// Type arguments are given either as a ready list or through an IArgumentBuilder callback;
		/// the result type follows the source, IVersioned for a value holder and IDisplayable for a
		/// record source.
		/// </summary>
		public Definition MakeGeneric(IValueHolder valueHolder, System.Collections.Generic.IEnumerable<ITypeReference> arguments, out IVersioned versioned) { _Definition.MakeGeneric(valueHolder, arguments, out versioned); return this; }
		public Definition MakeGeneric(IValueHolder valueHolder, System.Action<IArgumentBuilder> arguments, out IVersioned versioned) { _Definition.MakeGeneric(valueHolder, arguments, out versioned); return this; }
		public Definition MakeGeneric(IRecordSource recordSource, System.Collections.Generic.IEnumerable<ITypeReference> arguments, out IDisplayable displayable) { _Definition.MakeGeneric(recordSource, arguments, out displayable); return this; }
		public Definition MakeGeneric(IRecordSource recordSource, System.Action<IArgumentBuilder> arguments, out IDisplayable displayable) { _Definition.MakeGeneric(recordSource, arguments, out displayable); return this; }
		/// <summary>
		/// SchemaTypeRegistrar.AddFile's direct branch calls the out-returning overload below,
		/// which passes the ExtractedItem callback through unchanged.
		/// </summary>
		public Definition AddCustomFile(string fileName, System.Action<ExtractedItem>? builder = null) { _Definition.AddCustomFile(fileName, builder); return this; }
		public Definition AddCustomFile(string fileName, System.Action<ExtractedItem> builder, out TypeDescriptor descriptor) { _Definition.AddCustomFile(fileName, builder, out descriptor); return this; }
		/// <summary>
		/// The inner builder expects an Action&lt;T&gt;, so the Definition callback is adapted
		/// here; because the callback receives a DefinitionWrapper&lt;T&gt;, a cast of its argument
		/// to any Definition-typed builder interface this class implements succeeds.
		/// </summary>
		public Definition AddCustomFile(string path, System.Action<Definition> builder)
		{
			// A fresh wrapper is built for each invocation; the constructor throws
			// ArgumentNullException if the inner builder passes null, and the wrapper holds
			// nothing but the inner instance, so nothing is lost by not reusing one.
			_Definition.AddCustomFile(path, new System.Action<T>(inner => builder.Invoke(new DefinitionWrapper<T>(inner))));
			return this;
		}
		/// <summary>
		/// The ExtensionResult comes straight from the inner Build call.
		/// </summary>
		public Definition Build(System.Action<RootOptions> builder, out ExtensionResult result) { _Definition.Build(builder, out result); return this; }
		/// <summary>
		/// Both params overloads accept zero arguments, so a bare Include() call cannot be resolved
		/// by the compiler; pass an explicit array or sequence.
		/// </summary>
		public Definition Include(params System.Type[] types) { _Definition.Include(types); return this; }
		public Definition Include(System.Collections.Generic.IEnumerable<System.Type> types) { _Definition.Include(types); return this; }
		public Definition Include(params System.Reflection.Assembly[] sourceAssemblies) { _Definition.Include(sourceAssemblies); return this; }
		/// <summary>
		/// The cast goes through object so it compiles for any T, even though the constraint does
		/// not include ISchemaRoot; if the wrapped instance doesn't implement it, the cast throws
		/// InvalidCastException at run time.
		/// </summary>
		public ISchemaRoot GetSchemaRoot() { return (ISchemaRoot)(object)_Definition; }
	}
}
