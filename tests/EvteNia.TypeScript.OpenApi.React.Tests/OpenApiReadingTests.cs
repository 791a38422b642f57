/*
 * Tests OpenApiLoader, which turns a file path (YAML or JSON) or the document text itself into an
 * ApiSpecification. It can validate strictly and applies operation and header filters from an
 * ItemBag filled by OpenApiOptionsBuilder. Results are read back as sorted operationIds and as
 * schema segments named by their component reference. Each test gets its own temporary folder,
 * created in the constructor and deleted in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Xunit;

namespace EvteNia.TypeScript.OpenApi.React.Tests
{
    /// <summary>Reading the OpenAPI document into schemas and operations.</summary>
    public class OpenApiReadingTests : IDisposable
    {
        /// <summary>
        /// Owner is reachable only from listOwners, so filtering that operation out should drop it
        /// too. The two headers and the query parameter give the header filter something to keep,
        /// something to drop and something it must ignore.
        /// </summary>
        private const string Yaml = @"openapi: 3.0.1
info: {title: Pets, version: '1'}
paths:
  /pets:
    get:
      operationId: listPets
      parameters:
        - {name: X-Keep, in: header, schema: {type: string}}
        - {name: X-Drop, in: header, schema: {type: string}}
        - {name: limit, in: query, schema: {type: integer}}
      responses:
        '200':
          description: ok
          content: {application/json: {schema: {type: array, items: {$ref: '#/components/schemas/Pet'}}}}
  /owners:
    get:
      operationId: listOwners
      responses:
        '200':
          description: ok
          content: {application/json: {schema: {$ref: '#/components/schemas/Owner'}}}
components:
  schemas:
    Pet: {type: object, properties: {name: {type: string}}}
    Owner: {type: object, properties: {id: {type: integer}}}
";

        private const string Json = @"{""openapi"": ""3.0.1"", ""info"": {""title"": ""Pets"", ""version"": ""1""},
  ""paths"": {""/pets"": {""get"": {""operationId"": ""listPets"",
    ""responses"": {""200"": {""description"": ""ok"", ""content"": {""application/json"": {""schema"": {""$ref"": ""#/components/schemas/Pet""}}}}}}}},
  ""components"": {""schemas"": {""Pet"": {""type"": ""object"", ""properties"": {""name"": {""type"": ""string""}}}}}}";

        private readonly string directory = Path.Combine(Path.GetTempPath(), "evtenia-read-" + Guid.NewGuid().ToString("N"));

        public OpenApiReadingTests() => Directory.CreateDirectory(directory);

        public void Dispose() => Directory.Delete(directory, true);

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(directory, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Sorted so that assertions do not depend on the order in which the loader lists
        /// operations.
        /// </summary>
        private static string[] Operations(ApiSpecification spec) => spec.GetLinks().Select(o => o.OperationId).OrderBy(x => x).ToArray();

        /// <summary>
        /// Schemas are matched by their full component reference path, not by the bare name.
        /// </summary>
        private static bool HasSchema(ApiSpecification spec, string name) => spec.GetSegments().Any(s => s.DisplayName == "#/components/schemas/" + name);

        [Fact]
        public void YamlFileGivesSchemasAndOperations()
        {
            var spec = OpenApiLoader.Load(WriteFile("pets.yaml", Yaml));
            Assert.Equal(new[] { "listOwners", "listPets" }, Operations(spec));
            Assert.True(HasSchema(spec, "Pet") && HasSchema(spec, "Owner"));
        }

        [Fact]
        public void JsonFileGivesSchemasAndOperations()
        {
            var spec = OpenApiLoader.Load(WriteFile("pets.json", Json));
            Assert.Equal(new[] { "listPets" }, Operations(spec));
            Assert.True(HasSchema(spec, "Pet"));
        }

        [Fact]
        public void DocumentTextGivesSchemasAndOperations()
        {
            // The raw YAML text instead of a path must give the same result as the file.
            var spec = OpenApiLoader.Load(Yaml);
            Assert.Equal(new[] { "listOwners", "listPets" }, Operations(spec));
            Assert.True(HasSchema(spec, "Pet"));
        }

        [Fact]
        public void StrictValidationRejectsADocumentWithErrors()
        {
            // Removing the description from listOwners' 200 response leaves that response without
            // a required field. The lenient load still returns a specification, while the strict
            // load (second argument true) throws.
            string broken = Yaml.Replace("listOwners\n      responses:\n        '200':\n          description: ok\n", "listOwners\n      responses:\n        '200':\n");
            Assert.NotNull(OpenApiLoader.Load(broken, false));
            Assert.Throws<InvalidOperationException>(() => OpenApiLoader.Load(broken, true));
        }

        [Fact]
        public void EmptySourceFails()
        {
            // An empty source is neither a path nor document text, so it is rejected up front.
            Assert.Throws<ArgumentException>(() => OpenApiLoader.Load(""));
        }

        [Fact]
        public void MissingFileFails()
        {
            // A path to an absent file fails with FileNotFoundException instead of being parsed as
            // text.
            Assert.Throws<FileNotFoundException>(() => OpenApiLoader.Load(Path.Combine(directory, "absent.yaml")));
        }

        [Fact]
        public void OpenApi31DocumentIsNotSupported()
        {
            // 3.1 syntax: a numeric exclusiveMinimum.
            string v31 = Yaml.Replace("Owner: {type: object, properties: {id: {type: integer}}}", "Owner: {type: object, properties: {id: {type: integer, exclusiveMinimum: 0}}}");
            // The document still declares openapi 3.0.1, yet the loader refuses it because of the
            // changed property.
            Assert.Throws<NotSupportedException>(() => OpenApiLoader.Load(v31));
        }

        [Fact]
        public void OperationFilterKeepsOnlyTheSelectedOperationsAndTheirTypes()
        {
            var settings = new ItemBag();
            // The builder only writes the filter into settings; the bag is what Load receives.
            new OpenApiOptionsBuilder(settings).WithOperationFilter(op => op.OperationId == "listPets");
            var spec = OpenApiLoader.Load(Yaml, settings);
            Assert.Equal(new[] { "listPets" }, Operations(spec));
            Assert.True(HasSchema(spec, "Pet"));
            // Owner is used only by the filtered-out listOwners, so it goes with it, while Pet
            // stays through listPets.
            Assert.False(HasSchema(spec, "Owner"));
        }

        [Fact]
        public void HeaderFilterKeepsOnlyTheSelectedHeaders()
        {
            var settings = new ItemBag();
            new OpenApiOptionsBuilder(settings).WithHeaderFilter(h => h.HeaderName == "X-Keep");
            var spec = OpenApiLoader.Load(Yaml, settings);
            var names = spec.GetLinks().Single(o => o.OperationId == "listPets").GetParameterList().Select(p => p.GetName()).ToArray();
            Assert.Contains("X-Keep", names);
            Assert.Contains("limit", names);
            // The filter applies only to header parameters: limit is a query parameter and stays
            // even though the predicate would reject it.
            Assert.DoesNotContain("X-Drop", names);
        }
    }
}
