/*
 * Schemas that the classifier reports as AnyOfReference become a SchemaDefinition that wraps a
 * ReferenceInfo, and RegisterReference adds that definition to the generation options under the
 * given node name. Schemas of any other kind return with no effect. The reference path is the
 * reference's V3 string when present; otherwise it is built from the reference type and id.
 * Whether the path is external, and its file part, are both derived from that path. The mapping
 * helpers throw for a null reference type or one they do not list.
 */
#pragma warning disable 169
using System;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;
namespace App.Codegen {
    internal class SchemaReferenceRegistrar : IComposedTypeExtractor
    {
        private readonly GenerationOptions _generationOptions;
        private readonly ISchemaClassifier _schemaClassifier;
        public SchemaReferenceRegistrar(GenerationOptions generationOptions, ISchemaClassifier schemaClassifier)
        {
            _generationOptions = generationOptions;
            _schemaClassifier = schemaClassifier;
        }

        public void RegisterReference(string nodeName, OpenApiSchema item)
        {
            var itemType = _schemaClassifier.ResolveKind(item);
            if (itemType != SchemaKind.AnyOfReference)
                return;

            var requestRef = item.Reference;

            // An empty id throws before anything is built, so nothing is registered for that item.
            if (string.IsNullOrEmpty(requestRef.Id))
                throw new ArgumentException("Reference Id cannot be null or empty");

            // For example, type Schema with id "Pet" and no V3 string gives
            // "#/components/schemas/Pet".
            var referencePath = !string.IsNullOrEmpty(requestRef.ReferenceV3)
                ? requestRef.ReferenceV3
                : BuildReferencePath(requestRef.Type, requestRef.Id);

            var reference = new ReferenceInfo();
            reference.SetKey(referencePath);
            reference.SetHeader(ToReferenceKind(requestRef.Type));
            reference.SetPath(requestRef.Id);
            reference.SetIsRequired(IsExternalReference(referencePath));
            reference.SetText(GetExternalFilePath(referencePath));
            reference.SetIsCached(item.Nullable);

            // SourceName goes through IdentifierNaming.ToTypeName, while DisplayName keeps the
            // node name exactly as passed.
            var node = new SchemaDefinition
            {
                SourceName = IdentifierNaming.ToTypeName(nodeName),
                DisplayName = nodeName
            };
            node.SetKind(SchemaKind.AnyOfReference);
            node.SetReference(reference);

            // The definition is keyed by the raw node name, and the original schema is passed
            // along as its source.
            _generationOptions.AddWithSource(nodeName, node, item);
        }

        private ReferenceKind ToReferenceKind(ReferenceType? referenceType)
        {
            if (!referenceType.HasValue)
                throw new ArgumentException("Reference Type cannot be null");

            // Each listed ReferenceType maps to the ReferenceKind of the same section; any other
            // value throws NotSupportedException.
            return referenceType.Value switch
            {
                ReferenceType.Schema => ReferenceKind.Schemas,
                ReferenceType.Parameter => ReferenceKind.Parameters,
                ReferenceType.Response => ReferenceKind.Responses,
                ReferenceType.Example => ReferenceKind.Examples,
                ReferenceType.RequestBody => ReferenceKind.RequestBodies,
                ReferenceType.Header => ReferenceKind.Headers,
                ReferenceType.SecurityScheme => ReferenceKind.SecuritySchemes,
                ReferenceType.Link => ReferenceKind.Links,
                ReferenceType.Callback => ReferenceKind.Callbacks,
                _ => throw new NotSupportedException($"Unsupported reference type: {referenceType}")
            };
        }

        private string BuildReferencePath(ReferenceType? referenceType, string id)
        {
            if (!referenceType.HasValue)
                throw new ArgumentException("Reference Type cannot be null");

            var type = GetComponentSegment(referenceType.Value);

            return $"#/components/{type}/{id}";
        }

        /// <summary>
        /// These segments are the section names of an OpenAPI 3 components object, so built paths
        /// match the form of local $ref strings.
        /// </summary>
        private string GetComponentSegment(ReferenceType referenceType)
        {
            return referenceType switch
            {
                ReferenceType.Schema => "schemas",
                ReferenceType.Parameter => "parameters",
                ReferenceType.Response => "responses",
                ReferenceType.Example => "examples",
                ReferenceType.RequestBody => "requestBodies",
                ReferenceType.Header => "headers",
                ReferenceType.SecurityScheme => "securitySchemes",
                ReferenceType.Link => "links",
                ReferenceType.Callback => "callbacks",
                _ => throw new NotSupportedException($"Unsupported reference type: {referenceType}")
            };
        }

        private bool IsExternalReference(string reference)
        {
            if (string.IsNullOrEmpty(reference))
                return false;

            // Any non-empty path not starting with "#/" counts as external, such as
            // "common.yaml#/components/schemas/Pet".
            return !reference.StartsWith("#/");
        }

        private string GetExternalFilePath(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith("#/"))
                return null;
            // With "common.yaml#/components/schemas/Pet" the result is "common.yaml". A path
            // without '#' is returned whole, and local or empty paths give null.
            var hashIndex = path.IndexOf('#');
            if (hashIndex == -1)
                return path;
            return path.Substring(0, hashIndex);
        }
    }
}
