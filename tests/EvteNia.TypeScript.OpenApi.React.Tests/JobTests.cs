/*
 * Tests each job of the TypeScript OpenAPI React generator in two ways: by writing files from the
 * sample petstore document into a temporary folder, or by building the whole output as one string
 * and checking its text. The string output marks each generated file with a "// File: " line, so
 * tests split on that marker to look at one file at a time. Each test gets its own folder name,
 * and Dispose removes the folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using App.Files;
using EvteNia.TypeScript.OpenApi.React;
using Xunit;

namespace EvteNia.TypeScript.OpenApi.React.Tests
{
    /// <summary>One test per job of the library, through Setup or SetupDebug; ReactClientTests holds job 4's.</summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// The sample document is copied next to the test assembly; tests use it both as a path to
        /// the generator and as raw text read from disk.
        /// </summary>
        private static readonly string Example = Path.Combine(AppContext.BaseDirectory, "petstore.yaml");
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder; the "N"
        /// format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string destination = Path.Combine(Path.GetTempPath(), "evtenia-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Tests that only build text never create the folder, so the existence check keeps
            // Delete from throwing; the true argument also removes subfolders.
            if (Directory.Exists(destination)) Directory.Delete(destination, true);
        }

        /// <summary>
        /// Maps each written file to its content, keyed by its path relative to the destination.
        /// Backslashes become forward slashes, so a Windows key such as types\x.ts reads types/x.ts
        /// and matches the "types/" prefix checks.
        /// </summary>
        private Dictionary<string, string> Written() => Directory.GetFiles(destination, "*", SearchOption.AllDirectories)
            .ToDictionary(f => Path.GetRelativePath(destination, f).Replace('\\', '/'), File.ReadAllText);

        /// <summary>
        /// The cast throws InvalidCastException if SetupDebug returns any other generator type.
        /// BuildText returns every file in one string instead of writing to disk.
        /// </summary>
        private static string Text(string source, Action<EvteNia.TypeScript.OpenApi.React.Options.Fluent.IOpenApiReactFluentOptions>? options = null)
            => ((SourceTextGenerator)OpenApiReactGeneration.SetupDebug(source, options)).BuildText();

        [Fact]
        public void Job1_FileGivesModelsApiModulesAndUtilities()
        {
            // Execute with default options writes real files to the destination folder.
            OpenApiReactGeneration.Setup(Example, destination).Execute();
            var files = Written();
            Assert.Contains(files, f => f.Key.StartsWith("types/") && f.Value.Contains("export interface Pet"));
            Assert.Contains(files, f => f.Key.StartsWith("types/") && f.Value.Contains("PetStatus"));
            Assert.Contains(files, f => f.Key.StartsWith("api/") && f.Key.EndsWith(".api.ts") && f.Value.Contains("Api = {"));
            Assert.Contains(files, f => f.Key.Contains("http-utils"));
            Assert.Contains(files, f => f.Key.Contains("api-config"));

            // A path parameter and a query parameter of one name both stay; two different inline
            // objects that get one generated name stay two types.
            var text = Text("""
                openapi: 3.0.3
                info: {title: Cases, version: '1'}
                paths:
                  /orders/{id}:
                    parameters:
                      - {name: id, in: path, required: true, schema: {type: integer}}
                    get:
                      tags: [Orders]
                      operationId: getOrder
                      parameters:
                        - {name: id, in: query, schema: {type: string}}
                      responses:
                        '200':
                          description: ok
                          content:
                            application/json:
                              schema: {$ref: '#/components/schemas/Choice'}
                components:
                  schemas:
                    Choice:
                      oneOf:
                        - {type: object, properties: {z: {type: object, properties: {q: {type: string}}}}}
                        - {type: object, properties: {w: {type: object, properties: {q: {type: integer}}}}}
                """);
            // The URL template must use the path parameter, even though the query parameter has
            // the same name.
            Assert.Contains("`/orders/${id}`", text);
            // Each inline object keeps its own q type, so two separate types were generated rather
            // than one merged type.
            Assert.Contains("q?: string;", text);
            Assert.Contains("q?: number;", text);

            // Unions, aliases and dictionary components in API modules and models: the shared
            // files' names are imported from them, an array or a map of a union keeps its array
            // or map, a dictionary keeps its value type, and a property named ...Item is kept.
            var shapes = Text("""
                openapi: 3.0.3
                info: {title: Shapes, version: '1'}
                paths:
                  /animals:
                    get:
                      tags: [Zoo]
                      operationId: listAnimals
                      responses:
                        '200': {description: ok, content: {application/json: {schema: {type: array, items: {$ref: '#/components/schemas/Animal'}}}}}
                    put:
                      tags: [Zoo]
                      operationId: addAnimals
                      requestBody: {required: true, content: {application/json: {schema: {type: array, items: {$ref: '#/components/schemas/Animal'}}}}}
                      responses:
                        '200': {description: ok, content: {application/json: {schema: {$ref: '#/components/schemas/Counts'}}}}
                  /tag:
                    get:
                      tags: [Zoo]
                      operationId: tag
                      responses:
                        '200': {description: ok, content: {application/json: {schema: {$ref: '#/components/schemas/Tag'}}}}
                  /keeper:
                    get:
                      tags: [Zoo]
                      operationId: keeper
                      responses:
                        '200': {description: ok, content: {application/json: {schema: {$ref: '#/components/schemas/Keeper'}}}}
                components:
                  schemas:
                    Dog: {type: object, properties: {barks: {type: boolean}}}
                    Cat: {type: object, properties: {lives: {type: integer}}}
                    Animal: {oneOf: [{$ref: '#/components/schemas/Dog'}, {$ref: '#/components/schemas/Cat'}]}
                    Counts: {type: object, additionalProperties: {type: integer}}
                    Tag: {type: string, maxLength: 20}
                    Keeper:
                      type: object
                      properties:
                        counts: {$ref: '#/components/schemas/Counts'}
                        animals: {type: array, items: {$ref: '#/components/schemas/Animal'}}
                        tags: {type: array, items: {$ref: '#/components/schemas/Tag'}}
                        byKind: {type: object, additionalProperties: {type: array, items: {$ref: '#/components/schemas/Animal'}}}
                        byName: {type: object, additionalProperties: {$ref: '#/components/schemas/Animal'}}
                        byTag: {type: object, additionalProperties: {$ref: '#/components/schemas/Tag'}}
                        lineItem: {type: object, properties: {q: {type: integer}}}
                """);
            // Single throws unless exactly one file chunk holds the Zoo module, so this also
            // checks that the tag gives one module.
            var module = shapes.Split("// File: ").Single(f => f.Contains("zooApi = {"));
            Assert.Contains("import { AnimalUnion } from '../types/union-types';", module);
            Assert.Contains("import { Tag } from '../types/alias-types';", module);
            Assert.Contains("listAnimals: async (): Promise<Array<AnimalUnion>>", module);
            Assert.Contains("body: Array<AnimalUnion>", module);
            Assert.Contains("Promise<Record<string, number>>", module);
            var keeper = shapes.Split("// File: ").Single(f => f.Contains("export interface Keeper"));
            Assert.Contains("counts?: Record<string, number>;", keeper);
            Assert.Contains("animals?: Array<AnimalUnion>;", keeper);
            Assert.Contains("tags?: Array<Tag>;", keeper);
            Assert.Contains("byKind?: Record<string, Array<AnimalUnion>>;", keeper);
            Assert.Contains("byName?: Record<string, AnimalUnion>;", keeper);
            Assert.Contains("byTag?: Record<string, Tag>;", keeper);
            Assert.Contains("lineItem?: LineItemWithQ;", keeper);
            // Neither the union nor the alias gets a file of its own; both come only from the
            // shared union-types and alias-types files.
            Assert.DoesNotContain("animal-union", shapes);
            Assert.DoesNotContain("'../types/tag'", shapes);
        }

        [Fact]
        public async Task Job2_HttpAddressAndDocumentTextGiveTheSameClient()
        {
            // The same text is served over HTTP and passed in directly, so the two results can be
            // compared.
            var yaml = File.ReadAllText(Example);
            var listener = new HttpListener();
            // Next's upper bound is exclusive, so the port falls between 20000 and 59999.
            var port = new Random().Next(20000, 60000);
            // HttpListener prefixes must end with "/"; any path under this prefix reaches the
            // handler.
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Answers exactly one request, because the generator is expected to fetch the document
            // once.
            var serve = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                var body = System.Text.Encoding.UTF8.GetBytes(yaml);
                context.Response.ContentType = "application/yaml";
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            });
            try
            {
                var fromHttp = Text($"http://127.0.0.1:{port}/petstore.yaml");
                // Awaiting the server task brings any error from the handler into the test.
                await serve;
                // The same document must give identical output whether it comes from a URL or from
                // text.
                Assert.Equal(Text(yaml), fromHttp);
                Assert.Contains("export interface Pet", fromHttp);
            }
            finally
            {
                // Stop runs in finally so the listener releases the port even when an assertion
                // fails.
                listener.Stop();
            }
        }

        [Fact]
        public void Job3_BadSourcesFail()
        {
            // An empty source string is rejected as an argument, before any file or network
            // access.
            Assert.Throws<ArgumentException>(() => Text(""));
            // The folder was never created, so this path cannot exist.
            Assert.Throws<FileNotFoundException>(() => Text(Path.Combine(destination, "missing.yaml")));
            // OpenAPI 3.1 syntax: a numeric exclusiveMinimum, where 3.0 has a boolean.
            var v31 = File.ReadAllText(Example).Replace("          type: integer\n          format: int64\n        name:", "          type: integer\n          format: int64\n          exclusiveMinimum: 0\n        name:");
            // Replace changes the text only where those exact indented lines with "\n" endings
            // occur. It inserts a numeric exclusiveMinimum after the int64 format line, and the
            // generator must refuse that 3.1 form.
            Assert.Throws<NotSupportedException>(() => Text(v31));
        }

        [Fact]
        public void Job5_OpenApiOptionsFilterOperationsAndHeaders()
        {
            // Keeps only operations whose path starts with /pets, and the header filter returns
            // false for every header, so no header reaches the output.
            var text = Text(Example, o => o.WithOpenApiOptions(b => b
                .WithOperationFilter(ctx => ctx.Path.StartsWith("/pets"))
                .WithHeaderFilter(ctx => false)));
            Assert.Contains("listPets", text);
            Assert.DoesNotContain("getOrder", text);
            // The Order model is used only by operations the filter removed, so it must also be
            // left out.
            Assert.DoesNotContain("export interface Order", text);
            Assert.DoesNotContain("X-Request-Id", text);
            // Dropping the leading slash makes the path key invalid; with strict validation the
            // build must throw, and any exception type is accepted.
            var broken = File.ReadAllText(Example).Replace("  /pets:\n", "  pets:\n");
            Assert.ThrowsAny<Exception>(() => Text(broken, o => o.WithOpenApiOptions(b => b.WithStrictValidation())));
        }

        [Fact]
        public void Job6_NamingRulesRenameTypesFoldersAndFiles()
        {
            // Renames only the Pet type, puts every output path under /generated, and upper-cases
            // every file name.
            var text = Text(Example, o => o.WithNaming(b => b
                .Types(ctx => ctx.TypeName == "Pet" ? "Animal" : ctx.TypeName)
                .Paths(ctx => "/generated" + ctx.Path)
                .FileNames(ctx => ctx.FileName.ToUpperInvariant())));
            Assert.Contains("export interface Animal", text);
            Assert.Contains("// File: /generated/types/", text);
            // The PetStatus model's file name appears upper-cased in the output.
            Assert.Contains("PET-STATUS", text);
        }

        [Fact]
        public void Job7_WriteModesDecideWhatASecondRunLeaves()
        {
            OpenApiReactGeneration.Setup(Example, destination).Execute();
            var stray = Path.Combine(destination, "stray.txt");
            File.WriteAllText(stray, "x");
            // First throws if no written file holds the Pet interface, so this also checks that
            // the first run produced it.
            var model = Written().First(f => f.Value.Contains("export interface Pet")).Key;
            File.WriteAllText(Path.Combine(destination, model), "edited");
            // OnlyWhenNew leaves existing files alone, so the hand edit must survive the second
            // run.
            OpenApiReactGeneration.Setup(Example, destination, o => o.WithFileManagement(b => b.OnlyWhenNew())).Execute();
            Assert.Equal("edited", File.ReadAllText(Path.Combine(destination, model)));
            // CleanDestination removes files the generator did not write, and AlwaysOverwrite
            // replaces the edited model with fresh output.
            OpenApiReactGeneration.Setup(Example, destination, o => o.WithFileManagement(b => b.CleanDestination().AlwaysOverwrite())).Execute();
            Assert.False(File.Exists(stray));
            Assert.Contains("export interface Pet", File.ReadAllText(Path.Combine(destination, model)));
        }

        [Fact]
        public void Job8_DiagnosticsGoToTheCallersLogger()
        {
            var quiet = new List<string>();
            var verbose = new List<string>();
            // The logger is a plain string callback, so List.Add collects every message.
            Text(Example, o => o.WithDiagnostics(b => b.WithLogger(quiet.Add)));
            Text(Example, o => o.WithDiagnostics(b => b.Verbose().WithLogger(verbose.Add)));
            Assert.NotEmpty(verbose);
            // Verbose mode must log more messages than the default level, which may log none at
            // all.
            Assert.True(verbose.Count > quiet.Count);
        }
    }
}
