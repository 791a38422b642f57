/*
 * Converts OpenAPI schema definitions into ITypeReference records by trying a fixed order of
 * cases. First come inline object literals, any-typed schemas, arrays and dictionaries. Next comes
 * the symbol that symbolResolver returns, then primitive CLR types, and last a name lookup in
 * contextStore's maps. Arrays and dictionaries recurse for their element or value schema. One
 * visited set of SourceName strings is shared through a whole public call, so a name met again in
 * that traversal resolves to object instead of recursing without end.
 */
namespace ApiClientGeneration {
    
    internal class ServerEmitter : Abstractions.ITypeReferenceResolver {
        
        private readonly Abstractions.SymbolResolver symbolResolver;
        
        private readonly Abstractions.ContextStore contextStore;
        
        private readonly App.Files.IReferenceResolver2 referenceResolver;
        
        private readonly NameResolver nameFormatter;
        
        public ServerEmitter(Abstractions.SymbolResolver symbolResolver, Abstractions.ContextStore contextStore, App.Files.IReferenceResolver2 referenceResolver, NameResolver nameFormatter) {
            this.symbolResolver = symbolResolver;
            this.contextStore = contextStore;
            this.referenceResolver = referenceResolver;
            this.nameFormatter = nameFormatter;
        }
        
        /// <summary>
        /// Starts a fresh visited set, so separate top-level calls never affect each other's
        /// results.
        /// </summary>
        public Abstractions.ITypeReference ToTypeInfo(App.OpenApi.Models.SchemaDefinition schema) {
            return this.ToTypeInfo(schema, new System.Collections.Generic.HashSet<string>());
        }
        
        /// <summary>
        /// Returns null for a null schema; every other path returns a new record or, only from
        /// ResolveNamedType, null.
        /// </summary>
        private Abstractions.ITypeReference ToTypeInfo(App.OpenApi.Models.SchemaDefinition schema, System.Collections.Generic.HashSet<string> visited) {
            if ((schema == null)) {
                return null;
            }
            // HashSet.Add returns false for a name already seen, so the repeat becomes object.
            // This covers cycles and also a second, non-recursive use of the same name anywhere
            // later in the same call. Example: an array "Pet" whose items are also "Pet" resolves
            // to an object element. Schemas with an empty SourceName are never tracked.
            if ((!string.IsNullOrEmpty(schema.SourceName) && !visited.Add(schema.SourceName))) {
                Abstractions.ITypeReference repeated = new Abstractions.ITypeReference();
                repeated.TargetType = typeof(object);
                repeated.Kind = Abstractions.TypeReferenceKind.ClrType;
                return repeated;
            }
            Abstractions.ITypeReference result = new Abstractions.ITypeReference();
            Abstractions.IScriptWriter symbol;
            // When hidden members are included, an object schema is written inline as literal
            // text. Example: required "id" with primary SourceName "Int32" and optional "note"
            // with no primary give "{ id: int32; note?: object }".
            if (schema.GetIncludeHidden() && schema.GetKind() == App.OpenApi.Models.SchemaKind.Object && schema.GetObjectType() != null) {
                System.Collections.Generic.List<string> members = new System.Collections.Generic.List<string>();
                foreach (System.Collections.Generic.KeyValuePair<string, App.OpenApi.Models.PropertyDefinition> entry in schema.GetObjectType().Properties) {
                    string propertyName = entry.Key;
                    App.OpenApi.Models.PropertyDefinition property = entry.Value;
                    // A property missing from Required gets a "?" suffix after its name.
                    string optionalMark = ((schema.GetObjectType().Required.Contains(propertyName) == false) ? "?" : "");
                    if ((property.GetPrimary() != null)) {
                        // The returned record is discarded; the effect kept here is that nested
                        // names are added to visited, which changes how their later occurrences in
                        // this traversal resolve.
                        this.ToTypeInfo(property.GetPrimary(), visited);
                        // The member type text is the lowercased SourceName, falling back to
                        // "object" when it is empty.
                        string typeName = property.GetPrimary().SourceName?.ToLower();
                        if (string.IsNullOrEmpty(typeName)) {
                            typeName = typeof(object).Name.ToLower();
                        }
                        members.Add((((propertyName + optionalMark) 
                                    + (": " + typeName))));
                        continue;
                    }
                    members.Add((((propertyName + optionalMark) 
                                + (": " + typeof(object).Name.ToLower()))));
                }
                result.Text = (("{ " 
                            + (string.Join("; ", members) + " }")));
                result.Kind = Abstractions.TypeReferenceKind.Literal;
                return result;
            }
            if (schema.GetKind() == App.OpenApi.Models.SchemaKind.Any) {
                result.TargetType = typeof(object);
                result.Kind = Abstractions.TypeReferenceKind.ClrType;
                return result;
            }
            // Array results keep the element type in Parent and are always marked nullable. When
            // items are missing, the element is object.
            if ((schema.GetKind() == App.OpenApi.Models.SchemaKind.Array && schema.GetArrayType() != null)) {
                if ((schema.GetArrayType().GetOptions() != null)) {
                    result.IsNullable = true;
                    result.Parent = this.ToTypeInfo(schema.GetArrayType().GetOptions(), visited);
                    result.Kind = Abstractions.TypeReferenceKind.Array;
                    return result;
                }
                result.IsNullable = true;
                result.Parent = new Abstractions.ITypeReference {
                    TargetType = typeof(object),
                    Kind = Abstractions.TypeReferenceKind.ClrType
                };
                result.Kind = Abstractions.TypeReferenceKind.Array;
                return result;
            }
            if ((schema.GetKind() == App.OpenApi.Models.SchemaKind.Dictionary && schema.GetDictionary() != null)) {
                // A DisplayName registered in unionMembersC takes precedence over the dictionary's
                // value schema and yields the union's stored text as a literal.
                if ((!string.IsNullOrEmpty(schema.DisplayName) && this.contextStore.unionMembersC.ContainsKey(schema.DisplayName))) {
                    (string, Builders.TypeDescriptor) union = this.contextStore.unionMembersC[schema.DisplayName];
                    result.Text = union.Item1;
                    result.Kind = Abstractions.TypeReferenceKind.Literal;
                    return result;
                }
                // Dictionary results keep the value type in Child and are marked optional. With no
                // value schema, the value is object.
                if ((schema.GetDictionary().GetSchema() != null)) {
                    result.IsOptional = true;
                    result.Child = this.ToTypeInfo(schema.GetDictionary().GetSchema(), visited);
                    result.Kind = Abstractions.TypeReferenceKind.Dictionary;
                    return result;
                }
                result.IsOptional = true;
                result.Child = new Abstractions.ITypeReference {
                    TargetType = typeof(object),
                    Kind = Abstractions.TypeReferenceKind.ClrType
                };
                result.Kind = Abstractions.TypeReferenceKind.Dictionary;
                return result;
            }
            symbol = this.symbolResolver.ResolveType(schema);
            // A symbol whose four getters are all empty counts as no symbol, so resolution falls
            // through to the primitive and named-type steps.
            if (((symbol == null) 
                        || ((symbol.GetResolver() == null) 
                            && (symbol.GetOptions() == null) 
                            && (symbol.GetPayloadType() == null) 
                            && string.IsNullOrEmpty(symbol.GetKey())))) {
                symbol = null;
            }
            if ((symbol != null)) {
                // The symbol's fields are taken in priority order: resolver, key, options, payload
                // type. The first non-empty one decides the result, even if others are set.
                if ((symbol.GetResolver() != null)) {
                    result.Source = symbol.GetResolver();
                    result.Kind = Abstractions.TypeReferenceKind.Reference;
                    return result;
                }
                if ((!string.IsNullOrEmpty(symbol.GetKey()))) {
                    result.Text = symbol.GetKey();
                    result.Kind = Abstractions.TypeReferenceKind.Literal;
                    return result;
                }
                if ((symbol.GetOptions() != null)) {
                    result.Mode = symbol.GetOptions();
                    result.Kind = Abstractions.TypeReferenceKind.Extension;
                    return result;
                }
                if ((symbol.GetPayloadType() != null)) {
                    result.TargetType = symbol.GetPayloadType();
                    result.Kind = Abstractions.TypeReferenceKind.ClrType;
                    return result;
                }
            }
            // Primitive schemas are mapped from their SourceName to a CLR type by
            // SchemaTypeHelpers.
            if ((schema.GetKind() == App.OpenApi.Models.SchemaKind.Primitive)) {
                System.Type clrType = Abstractions.SchemaTypeHelpers.ToClrType(schema.SourceName);
                result.TargetType = clrType;
                result.Kind = Abstractions.TypeReferenceKind.ClrType;
                return result;
            }
            // Any schema left over is looked up by name; this can return null.
            return this.ResolveNamedType(schema);
        }
        
        /// <summary>
        /// Prefers the member's metadata schema and resolves it with a fresh visited set. Otherwise
        /// it uses the member's value as literal text, and it returns null when both are empty or
        /// the member itself is null.
        /// </summary>
        public Abstractions.ITypeReference ToTypeInfo(App.OpenApi.Models.CompositeMemberInfo member) {
            if ((member?.GetMetadata() != null)) {
                return this.ToTypeInfo(member.GetMetadata());
            }
            if ((!string.IsNullOrEmpty(member?.GetValue()))) {
                Abstractions.ITypeReference result = new Abstractions.ITypeReference();
                result.Text = member.GetValue();
                result.Kind = Abstractions.TypeReferenceKind.Literal;
                return result;
            }
            return null;
        }
        
        /// <summary>
        /// Checks DisplayName against typeByName, unionMembersA and unionMembersB in that order, so
        /// a name found in several maps takes the first match. It then falls back to SourceName as
        /// literal text and returns null when both names are empty. This step does not consult the
        /// visited set.
        /// </summary>
        private Abstractions.ITypeReference ResolveNamedType(App.OpenApi.Models.SchemaDefinition schema) {
            Abstractions.ITypeReference result = new Abstractions.ITypeReference();
            if ((!string.IsNullOrEmpty(schema.DisplayName) 
                        && this.contextStore.typeByName.ContainsKey(schema.DisplayName))) {
                // A registered type becomes a Reference whose Source is the stored builder type.
                result.Source = this.contextStore.typeByName[schema.DisplayName];
                result.Kind = Abstractions.TypeReferenceKind.Reference;
                return result;
            }
            if ((!string.IsNullOrEmpty(schema.DisplayName) && this.contextStore.unionMembersA.ContainsKey(schema.DisplayName))) {
                string unionName = this.contextStore.unionMembersA[schema.DisplayName].Item1;
                result.Text = unionName;
                result.Kind = Abstractions.TypeReferenceKind.Literal;
                return result;
            }
            if ((!string.IsNullOrEmpty(schema.DisplayName) && this.contextStore.unionMembersB.ContainsKey(schema.DisplayName))) {
                string otherUnionName = this.contextStore.unionMembersB[schema.DisplayName].Item1;
                result.Text = otherUnionName;
                result.Kind = Abstractions.TypeReferenceKind.Literal;
                return result;
            }
            if ((!string.IsNullOrEmpty(schema.SourceName))) {
                result.Text = schema.SourceName;
                result.Kind = Abstractions.TypeReferenceKind.Literal;
                return result;
            }
            return null;
        }
    }
}
