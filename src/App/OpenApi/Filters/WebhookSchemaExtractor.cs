/*
 * Walks the "x-webhooks" extension of an OpenAPI document and hands the schemas in its request
 * bodies and responses to a schema registry under generated names. Control goes from the entry
 * point through each webhook, each method entry under it, and then each media type of the request
 * body or of every response. At each level, members that are not JSON objects are skipped without
 * error. Each schema is turned into a typed OpenApiSchema by writing it out as JSON and reading it
 * back inside a throwaway document. Plain scalars, and arrays of scalars or references, are left
 * unnamed.
 */
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Interfaces;
using Microsoft.OpenApi.Models;
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.OpenApi.Filters
{
    internal class WebhookSchemaExtractor : IExtensionRemover
    {
        /// <summary>
        /// Receives every name this class assigns, both payload names and response path names.
        /// </summary>
        private readonly ISchemaRegistry _schemaRegistry;
        /// <summary>
        /// Only queried by name for request payloads; a successful lookup means that payload is not
        /// registered.
        /// </summary>
        private readonly GenerationOptions _generationOptions;

        public WebhookSchemaExtractor(ISchemaRegistry schemaRegistry, GenerationOptions generationOptions)
        {
            _schemaRegistry = schemaRegistry;
            _generationOptions = generationOptions;
        }

        /// <summary>
        /// A document with no extensions, or without an "x-webhooks" key, is left untouched;
        /// results go to the registry, so nothing is returned.
        /// </summary>
        public void ExtractFromDocument(OpenApiDocument document)
        {
            if (document.Extensions == null)
            {
                return;
            }

            if (!document.Extensions.ContainsKey("x-webhooks"))
            {
                return;
            }

            ProcessExtension(document.Extensions["x-webhooks"]);
        }

        private void ProcessExtension(IOpenApiExtension extension)
        {
            // A webhooks value that is not an object, such as an array or a string, is ignored.
            if (extension is OpenApiObject obj)
            {
                foreach (KeyValuePair<string, IOpenApiAny> kvp in obj)
                {
                    string webhookName = kvp.Key;
                    // The webhook key feeds both naming schemes: the payload name for request
                    // bodies and the path name for responses.
                    OpenApiObject? webhookData = kvp.Value as OpenApiObject;
                    if (webhookData != null)
                    {
                        ProcessWebhook(webhookName, webhookData);
                    }
                }
            }
        }

        private void ProcessWebhook(string webhookName, OpenApiObject webhookData)
        {
            // Each key here is used as the method segment of response names; the key itself is not
            // checked.
            foreach (KeyValuePair<string, IOpenApiAny> kvp in webhookData)
            {
                string method = kvp.Key;
                OpenApiObject? methodObj = kvp.Value as OpenApiObject;
                if (methodObj != null)
                {
                    // Request body and responses are handled independently, so a missing one does
                    // not stop the other.
                    if (methodObj.ContainsKey("requestBody"))
                    {
                        OpenApiObject requestBody = methodObj["requestBody"] as OpenApiObject;
                        if (requestBody != null)
                        {
                            ProcessWebhookRequestBody(webhookName, method, requestBody);
                        }
                    }

                    if (methodObj.ContainsKey("responses"))
                    {
                        OpenApiObject responses = methodObj["responses"] as OpenApiObject;
                        if (responses != null)
                        {
                            ProcessWebhookResponses(webhookName, method, responses);
                        }
                    }
                }
            }
        }

        private void ProcessWebhookRequestBody(string webhookName, string method, OpenApiObject requestBody)
        {
            if (requestBody.ContainsKey("content"))
            {
                OpenApiObject content = requestBody["content"] as OpenApiObject;
                if (content != null)
                {
                    // Every media type with a schema is tried, and all of them map to the same
                    // payload name, so a body offered in two media types repeats the lookup and
                    // registration under one name.
                    foreach (KeyValuePair<string, IOpenApiAny> mediaTypeKvp in content)
                    {
                        string mediaType = mediaTypeKvp.Key;
                        OpenApiObject mediaType_obj = mediaTypeKvp.Value as OpenApiObject;
                        if (mediaType_obj != null)
                        {
                            if (mediaType_obj.ContainsKey("schema"))
                            {
                                OpenApiSchema originalSchema = ConvertOpenApiObjectToSchema(mediaType_obj["schema"]);
                                if (originalSchema != null)
                                {
                                    // A true result means a scalar or an array of scalars or
                                    // references, which stays unnamed.
                                    if (!ShouldCreateReferenceSchema(originalSchema))
                                    {
                                        // Example: a webhook named "order_created" yields
                                        // "WebhookOrderCreatedPayload".
                                        string schemaName = "Webhook" + ToCamelCase(webhookName) + "Payload";
                                        // The registry is called only when the lookup throws
                                        // KeyNotFoundException. If Get returns normally, nothing
                                        // is registered, and any other exception propagates out of
                                        // the whole walk.
                                        try
                                        {
                                            _generationOptions.Get(schemaName);
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            _schemaRegistry.NameSchema(schemaName, originalSchema);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ProcessWebhookResponses(string webhookName, string method, OpenApiObject responses)
        {
            foreach (KeyValuePair<string, IOpenApiAny> responseKvp in responses)
            {
                string statusCode = responseKvp.Key;
                OpenApiObject? response = responseKvp.Value as OpenApiObject;
                if (response != null)
                {
                    if (response.ContainsKey("content"))
                    {
                        OpenApiObject content = response["content"] as OpenApiObject;
                        if (content != null)
                        {
                            foreach (KeyValuePair<string, IOpenApiAny> mediaTypeKvp in content)
                            {
                                string mediaType = mediaTypeKvp.Key;
                                OpenApiObject mediaType_obj = mediaTypeKvp.Value as OpenApiObject;
                                if (mediaType_obj != null)
                                {
                                    if (mediaType_obj.ContainsKey("schema"))
                                    {
                                        OpenApiSchema originalSchema = ConvertOpenApiObjectToSchema(mediaType_obj["schema"]);
                                        if (originalSchema != null)
                                        {
                                            if (!ShouldCreateReferenceSchema(originalSchema))
                                            {
                                                // A slash becomes "~1" as in JSON Pointer, so
                                                // "application/json" appears as "application~1json"
                                                // and stays a single path segment.
                                                string escapedMediaType = mediaType.Replace("/", "~1");
                                                // Example: webhook "orderCreated", method "post",
                                                // status "200" and media type "application/json"
                                                // give
                                                // "#/x-webhooks/orderCreated/post/responses/200/content/application~1json/schema".
                                                // Unlike the payload name, this differs for each
                                                // status and media type.
                                                string schemaReference = $"#/x-webhooks/{webhookName}/{method}/responses/{statusCode}/content/{escapedMediaType}/schema";
                                                _schemaRegistry.NameSchema(
                                                    schemaReference,
                                                    originalSchema);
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
        /// Returns null when any step throws or the read-back document lacks the schema; both
        /// callers skip a null result.
        /// </summary>
        private OpenApiSchema? ConvertOpenApiObjectToSchema(IOpenApiAny openApiObject)
        {
            try
            {
                // The object is written out as JSON text, since the result is spliced directly
                // into the wrapper below.
                System.IO.StringWriter stringWriter = new System.IO.StringWriter();
                Microsoft.OpenApi.Writers.OpenApiJsonWriter jsonWriter = new Microsoft.OpenApi.Writers.OpenApiJsonWriter(stringWriter);
                // Written as OpenAPI 3.0 so it matches the version declared in the wrapper below.
                openApiObject.Write(jsonWriter, Microsoft.OpenApi.OpenApiSpecVersion.OpenApi3_0);
                jsonWriter.Flush();
                string json = stringWriter.ToString();

                // Use OpenApiStringReader to parse the schema
                Microsoft.OpenApi.Readers.OpenApiStringReader reader = new Microsoft.OpenApi.Readers.OpenApiStringReader();
                // Info and paths are required top-level fields in OpenAPI 3.0, and the schema sits
                // under components.schemas as "temp" so it can be fetched back by that key.
                string openApiWrapper = $@"{{
                    ""openapi"": ""3.0.0"",
                    ""info"": {{ ""title"": ""temp"", ""version"": ""1.0.0"" }},
                    ""paths"": {{}},
                    ""components"": {{
                        ""schemas"": {{
                            ""temp"": {json}
                        }}
                    }}
                }}";

                // Diagnostics are not inspected, so only the presence of "temp" decides the
                // result.
                Microsoft.OpenApi.Models.OpenApiDocument? doc = reader.Read(openApiWrapper, out var diagnostic);

                if (doc != null && doc.Components?.Schemas?.ContainsKey("temp") == true)
                {
                    return doc.Components.Schemas["temp"];
                }
            }
            catch
            {
                // If conversion fails, return null
            }

            // Reached when conversion threw or "temp" was absent.
            return null;
        }

        /// <summary>
        /// A true result tells callers to skip naming. Only bare scalars and arrays whose items are
        /// references or such scalars return true, checked recursively through nested arrays.
        /// </summary>
        private bool ShouldCreateReferenceSchema(OpenApiSchema schema)
        {
            if (!string.IsNullOrEmpty(schema.Type))
            {
                // Only these four scalar types qualify here; object and untyped schemas fall
                // through, and arrays go to the check below.
                if (schema.Type == "string" || schema.Type == "number" ||
                    schema.Type == "integer" || schema.Type == "boolean")
                {
                    // A scalar with an enum, properties or a composition keyword returns false, so
                    // {type: string, enum: [a, b]} gets named.
                    if ((schema.Enum == null || schema.Enum.Count == 0) &&
                        (schema.Properties == null || schema.Properties.Count == 0) &&
                        (schema.AllOf == null || schema.AllOf.Count == 0) &&
                        (schema.OneOf == null || schema.OneOf.Count == 0) &&
                        (schema.AnyOf == null || schema.AnyOf.Count == 0))
                    {
                        return true;
                    }
                }
            }

            // For example, items {type: integer} give true, and items that carry a reference give
            // true at once. Items {type: object, ...} give false, so the array is named.
            if (schema.Type == "array" && schema.Items != null)
            {
                if (schema.Items.Reference != null || ShouldCreateReferenceSchema(schema.Items))
                {
                    return true;
                }
            }

            // Objects, untyped schemas and arrays without items all reach this and get named.
            return false;
        }

        /// <summary>
        /// Splits on underscore, hyphen and space, then upper-cases each word's first letter and
        /// lower-cases the rest before joining. For example, "order-ID created" becomes
        /// "OrderIdCreated", and "orderCreated" becomes "Ordercreated".
        /// </summary>
        private string ToCamelCase(string str)
        {
            // Null or empty input is returned as is, which makes the payload name
            // "WebhookPayload".
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // Input made only of separators, such as "--", leaves no words and returns an empty
            // string.
            string[] words = str.Split(new char[] { '_', '-', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            return string.Join("", words.Select(w => w.Length > 0 ? char.ToUpper(w[0]) + w.Substring(1).ToLower() : ""));
        }
    }
}
