namespace ApiClientGeneration {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using App.Files;
	using App.OpenApi.Models;
	using Builders;
	
	/// <summary>
	/// Property type resolver for EvteNia TypeScript generation
	/// </summary>
	internal class ExpandablePropertyWriter : IExpandablePropertyWriter {
		private readonly Func<string, string> toPascalCase;
		
		private readonly Func<string, string> getDeletedTypeName;
		
		private readonly Func<string, bool> hasDeletedType;
		
		private readonly Func<string, string> sanitizeTypeName;
		
		/// <summary>
		/// Initializes a new instance of the ExpandablePropertyWriter class
		/// </summary>
		public ExpandablePropertyWriter(Func<string, string> toPascalCase, Func<string, string> getDeletedTypeName, Func<string, bool> hasDeletedType, Func<string, string> sanitizeTypeName) {
			// A null delegate fails here at construction rather than later during property
			// writing.
			this.toPascalCase = toPascalCase ?? throw new global::System.ArgumentNullException("toPascalCase");
			this.getDeletedTypeName = getDeletedTypeName ?? throw new global::System.ArgumentNullException("getDeletedTypeName");
			this.hasDeletedType = hasDeletedType ?? throw new global::System.ArgumentNullException("hasDeletedType");
			this.sanitizeTypeName = sanitizeTypeName ?? throw new global::System.ArgumentNullException("sanitizeTypeName");
		}
		
		/// <summary>
		/// Checks if this resolver can handle the given property
		/// </summary>
		/// <param name="property">Property to check</param>
		/// <returns>True if this resolver can handle the property</returns>
		public bool IsExpandableProperty(PropertyDefinition property) {
			return property.GetIsDefault();
		}
		
		/// <summary>
		/// Resolves the TypeScript type for a property schema
		/// </summary>
		/// <param name="tsInterface">TypeScript interface being generated</param>
		/// <param name="propertyName">Name of the property</param>
		/// <param name="property">Property schema</param>
		/// <param name="extractedTypes">Dictionary of extracted types</param>
		/// <param name="unionTypes">Dictionary of union types</param>
		/// <param name="aliasTypes">Dictionary of alias types</param>
		/// <param name="typeReferences">Dictionary of type references</param>
		/// <param name="usedTypeNames">Names of the types in use</param>
		public void WriteExpandableProperty(ISchemaWriter tsInterface, string propertyName, PropertyDefinition property, IDictionary<string, ITypeReference> extractedTypes, IDictionary<string, (string Item1, TypeDescriptor Item2)> unionTypes, IDictionary<string, (string Item1, TypeDescriptor Item2)> aliasTypes, IDictionary<string, ITypeReference> typeReferences, HashSet<string> usedTypeNames) {
			// Handle union types first
			if (property.GetPrimary() != null) {
				// A primary schema takes precedence, so a property with both a primary and a title
				// is written as a union and its title is ignored.
				this.WriteUnionProperty(tsInterface, propertyName, property, extractedTypes, unionTypes, typeReferences, usedTypeNames);
				return;
			}
			// Handle resolved types
			if (!string.IsNullOrEmpty(property.GetTitle())) {
				// The title is consulted only when there is no primary schema.
				this.WriteDirectProperty(tsInterface, propertyName, property, typeReferences, usedTypeNames);
				return;
			}
			// Handle missing type information
			throw new global::System.InvalidOperationException(string.Concat(new object[] {
				"Expandable property \'",
				propertyName,
				"\' has no type information."
			}));
		}
		
		/// <summary>
		/// Resolves union type for a property
		/// </summary>
		/// <param name="tsInterface">TypeScript interface being generated</param>
		/// <param name="propertyName">Name of the property</param>
		/// <param name="property">Property schema</param>
		/// <param name="extractedTypes">Dictionary of extracted types</param>
		/// <param name="unionTypes">Dictionary of union types</param>
		/// <param name="typeReferences">Dictionary of type references</param>
		/// <param name="usedTypeNames">Names of the types in use</param>
		private void WriteUnionProperty(ISchemaWriter tsInterface, string propertyName, PropertyDefinition property, IDictionary<string, ITypeReference> extractedTypes, IDictionary<string, (string Item1, TypeDescriptor Item2)> unionTypes, IDictionary<string, ITypeReference> typeReferences, HashSet<string> usedTypeNames) {
			// The lookup order is the union table, then extractedTypes, then bare names built from
			// SourceName.
			var primary = property.GetPrimary();
			// Check if this is a union type with a referenced type
			if (primary.GetKind() == SchemaKind.Object && !string.IsNullOrEmpty(primary.DisplayName) && unionTypes.ContainsKey(primary.DisplayName)) {
				var unionEntry = unionTypes[primary.DisplayName];
				// A typed reference registered under the union's generated name is bound when one
				// exists; otherwise the name is bound as plain text.
				if (typeReferences.ContainsKey(unionEntry.Item1)) {
					var unionRef = typeReferences[unionEntry.Item1];
					tsInterface.AddMember(propertyName, "$unionType", (IValueWriter writer) => writer.AddPlaceholder("$unionType", unionRef), null, false, null, null);
				}
				else {
					tsInterface.AddMember(propertyName, "$unionType", (IValueWriter writer) => writer.AddPlaceholder("$unionType", unionEntry.Item1, Array.Empty<TypeDescriptor>()), null, false, null, null);
				}
				// This records the schema DisplayName, whereas WriteDirectProperty records the
				// sanitized title.
				usedTypeNames.Add(primary.DisplayName);
				return;
			}
			if (!string.IsNullOrEmpty(primary.DisplayName) && extractedTypes.ContainsKey(primary.DisplayName)) {
				var typeRef = extractedTypes[primary.DisplayName];
				// The deleted-variant name comes from SourceName, not DisplayName. If toPascalCase
				// gives "User", the property becomes "string | User", plus the deleted name when
				// it exists.
				string pascalName = this.toPascalCase(primary.SourceName);
				string deletedName = this.getDeletedTypeName(pascalName);
				if (this.hasDeletedType(deletedName)) {
					tsInterface.AddMember(propertyName, "string | $type | $deleted", (IValueWriter writer) => {
								writer.AddPlaceholder("$type", typeRef);
								writer.AddPlaceholder("$deleted", deletedName, Array.Empty<TypeDescriptor>());
							}, null, false, null, null);
				}
				else {
					tsInterface.AddMember(propertyName, "string | $type", (IValueWriter writer) => writer.AddPlaceholder("$type", typeRef), null, false, null, null);
				}
				return;
			}
			// The fallback writes names as raw text with no bound reference and adds nothing to
			// usedTypeNames.
			string sourceType = this.toPascalCase(primary.SourceName);
			string sourceDeleted = this.getDeletedTypeName(sourceType);
			// Check if a deleted variant of the type exists
			if (this.hasDeletedType(sourceDeleted)) {
				tsInterface.AddMember("string | " + sourceType + " | " + sourceDeleted, propertyName, null, false, null, null);
			}
			else {
				tsInterface.AddMember("string | " + sourceType, propertyName, null, false, null, null);
			}
		}
		
		/// <summary>
		/// Resolves direct type for a property
		/// </summary>
		/// <param name="tsInterface">TypeScript interface being generated</param>
		/// <param name="propertyName">Name of the property</param>
		/// <param name="property">Property schema</param>
		/// <param name="typeReferences">Dictionary of type references</param>
		/// <param name="usedTypeNames">Names of the types in use</param>
		private void WriteDirectProperty(ISchemaWriter tsInterface, string propertyName, PropertyDefinition property, IDictionary<string, ITypeReference> typeReferences, HashSet<string> usedTypeNames) {
			// The lookup key is the sanitized title, but the fallback below builds its names from
			// the unsanitized title.
			string sanitizedName = this.sanitizeTypeName(property.GetTitle());
			if (typeReferences.ContainsKey(sanitizedName)) {
				var aliasRef = typeReferences[sanitizedName];
				tsInterface.AddMember(propertyName, "$unionType", (IValueWriter writer) => writer.AddPlaceholder("$unionType", aliasRef), null, false, null, null);
				// Only the reference path marks a name as used.
				usedTypeNames.Add(sanitizedName);
			}
			else {
				string pascalName = this.toPascalCase(property.GetTitle());
				string deletedName = this.getDeletedTypeName(pascalName);
				if (this.hasDeletedType(deletedName)) {
					tsInterface.AddMember("string | " + pascalName + " | " + deletedName, propertyName, null, false, null, null);
				}
				else {
					tsInterface.AddMember("string | " + pascalName, propertyName, null, false, null, null);
				}
			}
		}
	}
}
