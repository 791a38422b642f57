/*
 * Routes one named OpenAPI schema to a type extractor chosen by its classified kind, then checks
 * that the extractor registered a definition under that name. NameSchema asks the classifier for a
 * SchemaKind and passes the name and schema to the extractor for that kind. It then looks the name
 * up in the shared GenerationOptions registry, so each extractor must add its result there under
 * exactly the name it was given. A kind with no extractor, or a missing registration, raises
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;

namespace App.OpenApi.Filters {

    internal class RuleBasedTypeExtractor : ISchemaRegistry {

        private readonly ISchemaClassifier schemaClassifier;

        private readonly IPrimitiveTypeExtractor primitiveTypeExtractor;

        private readonly IObjectTypeExtractor objectTypeExtractor;

        private readonly IArrayTypeExtractor arrayTypeExtractor;

        private readonly IEnumTypeExtractor enumTypeExtractor;

        private readonly IReferenceTypeExtractor referenceTypeExtractor;

        private readonly IComposedTypeExtractor composedTypeExtractor;

        private readonly IFallbackTypeExtractor fallbackTypeExtractor;

        private readonly IDictionaryTypeExtractor dictionaryTypeExtractor;

        /// <summary>
        /// Shared registry that the extractors write into; NameSchema only reads it, to check that
        /// the name was registered.
        /// </summary>
        private readonly GenerationOptions typeRegistry;

        public RuleBasedTypeExtractor(ISchemaClassifier schemaClassifier, IPrimitiveTypeExtractor primitiveTypeExtractor, IObjectTypeExtractor objectTypeExtractor, IArrayTypeExtractor arrayTypeExtractor, IEnumTypeExtractor enumTypeExtractor, IReferenceTypeExtractor referenceTypeExtractor, IComposedTypeExtractor composedTypeExtractor, IFallbackTypeExtractor fallbackTypeExtractor, IDictionaryTypeExtractor dictionaryTypeExtractor, GenerationOptions typeRegistry) {
            this.schemaClassifier = schemaClassifier;
            this.primitiveTypeExtractor = primitiveTypeExtractor;
            this.objectTypeExtractor = objectTypeExtractor;
            this.arrayTypeExtractor = arrayTypeExtractor;
            this.enumTypeExtractor = enumTypeExtractor;
            this.referenceTypeExtractor = referenceTypeExtractor;
            this.composedTypeExtractor = composedTypeExtractor;
            this.fallbackTypeExtractor = fallbackTypeExtractor;
            this.dictionaryTypeExtractor = dictionaryTypeExtractor;
            this.typeRegistry = typeRegistry;
        }

        public void NameSchema(string name, OpenApiSchema schema) {
            // Classification runs once per call; the same kind value picks the extractor below and
            // is quoted in every error message.
            SchemaKind kind = this.schemaClassifier.ResolveKind(schema);
            // Diagnostic trace only: it prints when the variable is exactly "1", and any other
            // value or an unset variable skips it without changing the result.
            if (Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1") {
                Console.WriteLine("RuleBasedTypeExtractionOrchestrator.ExtractType:");
                Console.WriteLine("  Name: " + name);
                Console.WriteLine($"  TypeKind: {kind}");
            }
            // The mapping from kind to extractor is not one to one: Reference goes to the composed
            // extractor, Union to the enum extractor, Enumeration to the reference extractor, and
            // ConstrainedPrimitive shares the primitive extractor.
            switch (kind) {
            case SchemaKind.Reference:
                this.composedTypeExtractor.RegisterReference(name,
                        schema);
                break;

            case SchemaKind.Array:
                this.arrayTypeExtractor.AliasSchema(name,
                        schema);
                break;

            case SchemaKind.Union:
                this.enumTypeExtractor.RenameSchema(name,
                        schema);
                break;

            case SchemaKind.Enumeration:
                this.referenceTypeExtractor.Extract(name,
                        schema);
                break;

            case SchemaKind.Primitive:
            case SchemaKind.ConstrainedPrimitive:
                this.primitiveTypeExtractor.Emit(name,
                        schema);
                break;

            case SchemaKind.Dictionary:
                this.dictionaryTypeExtractor.CollectSchema(name,
                        schema);
                break;

            case SchemaKind.Object:
                this.objectTypeExtractor.Process(name,
                        schema);
                break;

            case SchemaKind.Any:
                this.fallbackTypeExtractor.Extract(name,
                        schema);
                break;

            // Unknown is rejected before any extractor runs, so nothing is registered for this
            // name.
            case SchemaKind.Unknown:
                throw new InvalidOperationException($"Schema '{name}' has unknown type kind - cannot determine extractor");

            default:
                throw new InvalidOperationException($"Schema '{name}' has unsupported type kind: {kind}");
            }
            // The lookup result is discarded; only its KeyNotFoundException matters. It becomes an
            // InvalidOperationException that names the kind, so an extractor that registered
            // nothing fails here. Any other exception from Get passes through unchanged.
            try {
                this.typeRegistry.Get(name);
            }
            catch (KeyNotFoundException) {
                throw new InvalidOperationException($"Schema '{name}' with type kind '{kind}' was not properly extracted");
            }
        }
    }
}
