/*
 * Walks an OpenAPI document's parameters and names the schemas that need a generated type of their
 * own, visiting component parameters, then path-level parameters, then operation parameters. A
 * parameter is passed over if it is a reference, has no schema, is described through Content, or
 * has a schema that is a plain primitive or a trivial array. Otherwise a titled schema is named by
 * its title unless the options already map that title. An untitled schema is named by a
 * JSON-Pointer-style path to where it sits in the document.
 */
using System.Collections.Generic;
using Microsoft.OpenApi.Models;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen
{

    internal class DocumentSchemaWalker2 : IPathNormalizer
    {
        private readonly ISchemaRegistry _schemaProcessor;
        private readonly GenerationOptions _resourceMapper;

        public DocumentSchemaWalker2(
            ISchemaRegistry schemaProcessor,
            GenerationOptions resourceMapper
        )
        {
            _schemaProcessor = schemaProcessor;
            _resourceMapper = resourceMapper;
        }

        public void Walk(OpenApiDocument document)
        {
            HandleParameters(document);
            HandlePathParameters(document);
            HandleOperations(document);
        }

        /// <summary>
        /// Covers parameters declared under components/parameters; the component key becomes part
        /// of the synthetic reference.
        /// </summary>
        private void HandleParameters(OpenApiDocument document)
        {
            if (document.Components?.Parameters != null)
            {
                foreach (var parameter in document.Components.Parameters)
                {
                    var param = parameter.Value;

                    // A parameter that carries a reference is skipped here, so only inline
                    // declarations are named.
                    if (param.Reference != null)
                        continue;

                    if (param.Schema != null)
                    {
                        // Only schema-style parameters are named; a parameter with Content entries
                        // is left out even if it also has a Schema.
                        if (param.Content == null || param.Content.Count == 0)
                        {
                            if (!ShouldSkip(param.Schema))
                            {
                                if (!string.IsNullOrEmpty(param.Schema.Title))
                                {
                                    // Get serves as an existence check. If the title is already
                                    // mapped, nothing happens, and only a KeyNotFoundException
                                    // leads to naming the schema by its title. Any other exception
                                    // from Get leaves the walk.
                                    try
                                    {
                                        _resourceMapper.Get(param.Schema.Title);
                                    }
                                    catch (KeyNotFoundException)
                                    {
                                        _schemaProcessor.NameSchema(param.Schema.Title,
                                            param.Schema);
                                    }
                                }
                                else
                                {
                                    // Create a synthetic reference for OpenAPI generator
                                    var syntheticRef =
                                        $"#/components/parameters/{parameter.Key}/schema";
                                    // Example: a component parameter keyed limit is named
                                    // #/components/parameters/limit/schema; the key is inserted as
                                    // it is.
                                    _schemaProcessor.NameSchema(syntheticRef, param.Schema);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same filters and naming to parameters declared on a path item, which its
        /// operations share.
        /// </summary>
        private void HandlePathParameters(OpenApiDocument document)
        {
            if (document.Paths != null)
            {
                foreach (var path in document.Paths)
                {
                    var pathKey = path.Key;
                    var pathItem = path.Value;

                    if (pathItem.Parameters != null)
                    {
                        // An index loop is used because the position i becomes part of the
                        // synthetic reference.
                        for (int i = 0; i < pathItem.Parameters.Count; i++)
                        {
                            var param = pathItem.Parameters[i];
                            if (param.Reference != null)
                                continue;

                            if (param.Schema != null)
                            {
                                if (param.Content == null || param.Content.Count == 0)
                                {
                                    if (!ShouldSkip(param.Schema))
                                    {
                                        if (!string.IsNullOrEmpty(param.Schema.Title))
                                        {
                                            try
                                            {
                                                _resourceMapper.Get(param.Schema.Title);
                                            }
                                            catch (KeyNotFoundException)
                                            {
                                                _schemaProcessor.NameSchema(param.Schema.Title,
                                                    param.Schema);
                                            }
                                        }
                                        else
                                        {
                                            // Create a synthetic reference for OpenAPI generator
                                            var escapedPathKey = pathKey.Replace("/", "~1");
                                            // Slashes become ~1, as in a JSON Pointer token.
                                            // Example: the second parameter of path /pets/{id}
                                            // gives #/paths/~1pets~1{id}/parameters/1/schema.
                                            var syntheticRef =
                                                $"#/paths/{escapedPathKey}/parameters/{i}/schema";
                                            _schemaProcessor.NameSchema(syntheticRef, param.Schema);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same filters again to each operation's own parameters, and adds the
        /// lower-cased HTTP method to the synthetic reference.
        /// </summary>
        private void HandleOperations(OpenApiDocument document)
        {
            if (document.Paths != null)
            {
                foreach (var path in document.Paths)
                {
                    var pathKey = path.Key;
                    var pathItem = path.Value;

                    if (pathItem.Operations != null)
                    {
                        foreach (var operation in pathItem.Operations)
                        {
                            var method = operation.Key;
                            var op = operation.Value;

                            if (op.Parameters != null)
                            {
                                for (int i = 0; i < op.Parameters.Count; i++)
                                {
                                    var param = op.Parameters[i];
                                    if (param.Reference != null)
                                        continue;

                                    if (param.Schema != null)
                                    {
                                        if (param.Content == null || param.Content.Count == 0)
                                        {
                                            if (!ShouldSkip(param.Schema))
                                            {
                                                if (!string.IsNullOrEmpty(param.Schema.Title))
                                                {
                                                    try
                                                    {
                                                        _resourceMapper.Get(param.Schema.Title);
                                                    }
                                                    catch (KeyNotFoundException)
                                                    {
                                                        _schemaProcessor.NameSchema(param.Schema.Title,
                                                            param.Schema);
                                                    }
                                                }
                                                else
                                                {
                                                    // Create a synthetic reference for OpenAPI generator
                                                    var escapedPathKey = pathKey.Replace("/", "~1");
                                                    // Example: OperationType.Get becomes get, so the
                                                    // third parameter of GET /pets gives
                                                    // #/paths/~1pets/get/parameters/2/schema.
                                                    var methodStr = method.ToString().ToLower();
                                                    var syntheticRef =
                                                        $"#/paths/{escapedPathKey}/{methodStr}/parameters/{i}/schema";
                                                    _schemaProcessor.NameSchema(syntheticRef, param.Schema);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for schemas that need no named type: a primitive or null type, an array of
        /// unreferenced primitives, or an array of unreferenced objects with no properties.
        /// Example: an array whose items are type string with no reference is skipped, while an
        /// array whose items reference Pet is kept. An object with properties, or a schema with no
        /// type, is not skipped.
        /// </summary>
        private bool ShouldSkip(OpenApiSchema schema)
        {
            // Skip well-known types
            if (IsWellKnownType(schema.Type))
                return true;

            if (schema.Type == "array" && schema.Items != null)
            {
                if (IsWellKnownType(schema.Items.Type) && schema.Items.Reference == null)
                    return true;

                if (schema.Items.Type == "object" && schema.Items.Reference == null)
                {
                    if (schema.Items.Properties == null || schema.Items.Properties.Count == 0)
                        return true;
                }
            }

            return false;
        }

        private bool IsWellKnownType(string type)
        {
            // Compares exact lower-case strings; a null type matches none of them, and "null" here
            // is the literal type name.
            return type == "string" || type == "number" || type == "integer" ||
                   type == "boolean" || type == "null";
        }
    }
}
