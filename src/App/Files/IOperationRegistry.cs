namespace App.Files {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Abstractions;
	using App.Bootstrap;
	using App.Codegen;
	using App.OpenApi.Filters;
	using App.OpenApi.Models;
	using Builders;
	
	/// <summary>
	/// Union type generator for EvteNia TypeScript generation
	/// </summary>
	internal class IOperationRegistry {
		private ContextStore contextStore;
		
		private IEmitOptionsProvider emitOptions;
		
		private IFileGenerator fileGenerator;
		
		/// <summary>
		/// The key is the schema DisplayName and the value is the generated type name plus the
		/// shared file's descriptor.
		/// </summary>
		private readonly Dictionary<string, (string Item1, TypeDescriptor Item2)> resolvedTypes;
		
		/// <summary>
		/// The key is DisplayName; entries exist only for types registered individually.
		/// </summary>
		private readonly Dictionary<string, ExtensionResult> extensionResults;
		
		private readonly ISchemaTypeMapper typeMapper;
		
		/// <summary>
		/// Initializes a new instance of the IOperationRegistry class
		/// </summary>
		public IOperationRegistry(ContextStore contextStore, ISchemaTypeMapper typeMapper, IEmitOptionsProvider emitOptions, IFileGenerator fileGenerator) {
			this.contextStore = contextStore;
			this.emitOptions = emitOptions;
			this.fileGenerator = fileGenerator;
			this.resolvedTypes = (new Dictionary<string, (string Item1, TypeDescriptor Item2)>());
			this.extensionResults = (new Dictionary<string, ExtensionResult>());
			this.typeMapper = typeMapper;
		}
		
		/// <summary>
		/// Extracts union types from schema
		/// </summary>
		/// <param name="definition">TypeScript definition</param>
		/// <param name="extractedTypes">Extracted types</param>
		/// <param name="angularOptions">Angular options</param>
		/// <returns>The created type scheme declaration surrogate object, or null if no union types</returns>
		public TypeDescriptor BuildDefinition(Definition definition, List<SchemaDefinition> extractedTypes, AngularOptions angularOptions = null) {
			if (definition == null) {
				throw new global::System.ArgumentNullException("definition");
			}
			if (extractedTypes == null) {
				throw new global::System.ArgumentNullException("extractedTypes");
			}
			// Check for union types
			var unionCandidates = extractedTypes.Where((schema) => schema.GetKind() == SchemaKind.Union && this.ShouldGenerate(schema)).ToList();
			// Also check for references whose result type is primitive
			var aliasCandidates = extractedTypes.Where((schema) => schema.GetKind() == SchemaKind.Reference && this.IsPrimitiveAlias(schema) && this.ShouldGenerate(schema)).ToList();
			// Unions come before aliases, and this order is kept in the shared file.
			var candidates = unionCandidates.Concat(aliasCandidates).ToList();
			// Callers must accept null when nothing qualifies.
			if (!candidates.Any()) {
				return null;
			}
			// Find the types that object schemas refer to
			var sharedTypes = candidates.Where((schema) => this.IsReferencedByObjects(schema, extractedTypes)).ToList();
			// Except also drops duplicates, so the remaining types are distinct while sharedTypes
			// may repeat a schema.
			var remainingTypes = candidates.Except(sharedTypes).ToList();
			TypeDescriptor descriptor = null;
			// Write the referenced types into a shared file
			if (sharedTypes.Any()) {
				// All shared types go into one file, and descriptor is set through the out
				// parameter; the loop below depends on it.
				fileGenerator.AddFile(definition, emitOptions.GetDictionaryTypesFeatureName(), (string)null, angularOptions, (item) => ((ISubscribable<ExtractedItem>)item).Configure((declaration) => {
							foreach (var sharedType in sharedTypes) {
								this.AddTypeToDeclaration(definition, declaration, sharedType);
							}
						}), out descriptor);
				foreach (var sharedType in sharedTypes) {
					string typeName = this.ToPascalCase(sharedType.SourceName);
					IScriptWriter writer = contextStore.GetOrAddNode(sharedType);
					writer.SetKey(typeName);
					// Every shared type points at the same file descriptor.
					writer.SetFormatter(descriptor);
					// Track union types
					resolvedTypes[sharedType.DisplayName] = (typeName, descriptor);
					contextStore.unionMembersC[sharedType.DisplayName] = (typeName, descriptor);
					contextStore.seenKeys.Add(typeName);
				}
				// The descriptor is registered once, after all of its nodes are keyed.
				contextStore.SecondaryType = descriptor;
			}
			// Add regular union types
			foreach (var remainingType in remainingTypes) {
				this.AddExtractedType(definition, remainingType);
			}
			// This is null when only non-shared types were found.
			return descriptor;
		}
		
		/// <summary>
		/// Checks if a type is referenced from the nested schemas of object types
		/// </summary>
		/// <param name="target">Type to check</param>
		/// <param name="allTypes">All extracted types</param>
		/// <returns>True if an object type refers to it</returns>
		private bool IsReferencedByObjects(SchemaDefinition target, List<SchemaDefinition> allTypes) {
			// Matching is by DisplayName against the items of object schemas only; null items
			// never match.
			return allTypes.Where((schema) => schema.GetKind() == SchemaKind.Object).Where((schema) => schema.GetComposition()?.GetMetadataList() != null).SelectMany((schema) => schema.GetComposition().GetMetadataList()).Any((nested) => nested?.DisplayName == target.DisplayName);
		}
		
		/// <summary>
		/// Adds type to definition
		/// </summary>
		/// <param name="definition">TypeScript definition</param>
		/// <param name="rootDeclaration">Root declaration</param>
		/// <param name="extractedType">Extracted type</param>
		private void AddTypeToDeclaration(Definition definition, IEmitArgs rootDeclaration, SchemaDefinition extractedType) {
			// An empty SourceName becomes "UnknownType", so several such types produce the same
			// alias name.
			string typeName = ToPascalCase(extractedType.SourceName);
			System.Action<IValueWriter> writeValue;
			string typeExpression;
			typeExpression = this.typeMapper.MapType(definition, extractedType, out writeValue);
			// Both the expression and the writer are needed; otherwise a string-to-object
			// dictionary alias is emitted instead.
			if (typeExpression != null && writeValue != null) {
				string aliasName;
				aliasName = emitOptions.WriteAliasDeclaration(typeName, typeExpression);
				((IFilterSink<IEmitArgs>)rootDeclaration).Add(aliasName, writeValue);
				return;
			}
			CodeTypeReference dictType;
			((IDictionaryResolver<Definition>)definition).ResolveDictionary(typeof(string), typeof(object), out dictType);
			string dictAlias;
			dictAlias = emitOptions.WriteAliasDeclaration(typeName, "$dictType");
			((IFilterSink<IEmitArgs>)rootDeclaration).Add(dictAlias, (IValueWriter writer) => writer.AddPlaceholder("$dictType", (Builders.ITypeReference)dictType));
		}
		
		/// <summary>
		/// Adds extracted type to context
		/// </summary>
		/// <param name="definition">TypeScript definition</param>
		/// <param name="extractedType">Extracted type</param>
		private void AddExtractedType(Definition definition, SchemaDefinition extractedType) {
			string typeExpression = this.typeMapper.MapType(definition, extractedType, out var writeValue);
			// When mapping fails, nothing is registered and no node or extension result is
			// created.
			if (typeExpression != null && writeValue != null) {
				Action<RootOptions> configure = (options) => {
					options.Configure(typeExpression, writeValue);
				};
				ExtensionResult result;
				((ITypeRegistry<Definition>)definition).Build(configure, out result);
				this.extensionResults[extractedType.DisplayName] = result;
				IScriptWriter writer = contextStore.GetOrAddNode(extractedType);
				writer.SetOptions(result);
			}
		}
		
		/// <summary>
		/// Determines if the result type of a schema is a primitive type
		/// </summary>
		/// <param name="schema">Schema to check</param>
		/// <returns>True if the result type is primitive</returns>
		private bool IsPrimitiveAlias(SchemaDefinition schema) {
			if (schema.GetArrayType() == null) {
				return false;
			}
			var typeName = schema.GetArrayType().GetCode();
			return IsPrimitiveType(typeName);
		}
		
		/// <summary>
		/// Determines if a type should be generated (filter out invalid types)
		/// </summary>
		/// <param name="type">Type to check</param>
		/// <returns>True if type should be generated</returns>
		private bool ShouldGenerate(SchemaDefinition type) {
			// Skip types without reference
			if (string.IsNullOrEmpty(type.DisplayName)) {
				return false;
			}
			// Allow component schemas
			if ((type.DisplayName).StartsWith("#/components/schemas/")) {
				return true; // Allow schemas, they are data models
			}
			// Skip types that look like parameter names
			if ((type.SourceName != null) && (type.SourceName).Contains("parameters_") && (type.SourceName).Contains("_")) {
				return false; // These are parameter references
			}
			// Skip types that are too generic or look like descriptions
			if ((type.SourceName != null) && (type.SourceName).Length > 50 && !(type.SourceName).Contains(" ")) {
				return false; // Very long names without spaces are likely descriptions
			}
			return true;
		}
		
		/// <summary>
		/// Checks if a type is a primitive type
		/// </summary>
		/// <param name="typeName">Type name to check</param>
		/// <returns>True if type is primitive</returns>
		private bool IsPrimitiveType(string typeName) {
			// This is an exact, case-sensitive match that includes the schema name "integer" as
			// well as "number".
			return typeName == "string" || typeName == "number" || typeName == "integer" || typeName == "boolean" || typeName == "any";
		}
		
		/// <summary>
		/// Converts PascalCase name (handles dashes, underscores, and capitalizes first letter)
		/// </summary>
		/// <param name="name">Name to convert</param>
		/// <returns>PascalCase name</returns>
		private string ToPascalCase(string name) {
			// Dashes are handled before underscores, so "user-profile_id" gives "UserProfile_id"
			// and only "order_item" gives "OrderItem". Characters after each segment's first
			// letter stay unchanged.
			if (string.IsNullOrEmpty(name)) {
				return "UnknownType";
			}
			// Handle dash-separated names
			if (name.Contains("-")) {
				var segments = name.Split('-');
				var joined = string.Join("", segments.Select((segment) => {
							if (segment.Length <= 0) {
								return "";
							}
							return char.ToUpper(segment[0]).ToString() + segment.Substring(1);
						}));
				// An identifier cannot begin with a digit, so "2-fa" becomes "_2Fa".
				if (char.IsDigit(joined[0])) {
					return "_" + joined;
				}
				return joined;
			}
			// Handle underscore-separated names
			if (name.Contains("_")) {
				var parts = name.Split('_');
				var joined = string.Join("", parts.Select((part) => {
							if (part.Length <= 0) {
								return "";
							}
							return char.ToUpper(part[0]).ToString() + part.Substring(1);
						}));
				if (char.IsDigit(joined[0])) {
					return "_" + joined;
				}
				return joined;
			}
			// Handle regular names
			if (char.IsDigit(name[0])) {
				return "_" + char.ToUpper(name[0]).ToString() + name.Substring(1);
			}
			return char.ToUpper(name[0]).ToString() + name.Substring(1);
		}
		
		/// <summary>
		/// Gets extracted union types
		/// </summary>
		public IReadOnlyDictionary<string, (string Item1, TypeDescriptor Item2)> ResolvedTypes {
			// This is a read-only view of the live map and holds only the shared types.
			get {
				return resolvedTypes;
			}
		}
		
		/// <summary>
		/// Gets registered extension results
		/// </summary>
		public IReadOnlyDictionary<string, ExtensionResult> GetResolvedSchemas() {
			// This holds only the non-shared types that mapped successfully.
			return extensionResults;
		}
	}
}
