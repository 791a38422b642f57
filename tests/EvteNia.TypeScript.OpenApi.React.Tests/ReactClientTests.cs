/*
 * Tests the React client code. Most tests render an inline two-tag document through SetupDebug
 * with one React option set, cut out a module by a marker, and compare it with a run without the
 * option. The rest build OperationModel and ParameterModel by hand and drive ServiceMethodNamer,
 * OperationSignatureBuilder and TypeScriptOperationWriter directly. Those check unique method
 * names, where parameters go in a call, and when the options object is optional.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Codegen;
using NamingService = App.OpenApi.Models.NamingService;
using Builders;
using EvteNia.TypeScript.OpenApi.React;
using EvteNia.TypeScript.React.Shared.Options.Fluent;
using Xunit;

namespace EvteNia.TypeScript.OpenApi.React.Tests
{
    /// <summary>
    /// The React client: ReactClientGenerator as the module's container builds it, reached
    /// through SetupDebug; each React option shows in the written text.
    /// </summary>
    public class ReactClientTests
    {
        /// <summary>
        /// The Pets tag has a GET with one required and one optional query parameter and a POST
        /// with a body, while the Orders tag has only a GET. The date-time bornAt is what the date
        /// transformation tracks.
        /// </summary>
        private const string Document = """
            openapi: 3.0.3
            info:
              title: Shop
              version: 1.0.0
            paths:
              /pets:
                get:
                  tags: [Pets]
                  operationId: listPets
                  summary: Lists the pets
                  parameters:
                    - name: kind
                      in: query
                      required: true
                      schema:
                        type: string
                    - name: limit
                      in: query
                      required: false
                      schema:
                        type: integer
                  responses:
                    '200':
                      description: The pets
                      content:
                        application/json:
                          schema:
                            type: array
                            items:
                              $ref: '#/components/schemas/Pet'
                post:
                  tags: [Pets]
                  operationId: createPet
                  requestBody:
                    required: true
                    content:
                      application/json:
                        schema:
                          $ref: '#/components/schemas/Pet'
                  responses:
                    '201':
                      description: The new pet
                      content:
                        application/json:
                          schema:
                            $ref: '#/components/schemas/Pet'
              /orders/{orderId}:
                get:
                  tags: [Orders]
                  operationId: getOrder
                  parameters:
                    - name: orderId
                      in: path
                      required: true
                      schema:
                        type: integer
                  responses:
                    '200':
                      description: The order
                      content:
                        application/json:
                          schema:
                            $ref: '#/components/schemas/Pet'
            components:
              schemas:
                Pet:
                  type: object
                  required: [name]
                  properties:
                    name:
                      type: string
                    bornAt:
                      type: string
                      format: date-time
            """;

        /// <summary>
        /// A null react argument leaves the options untouched, giving the baseline text each option
        /// is compared against.
        /// </summary>
        private static string Text(Action<IReactOptionsBuilder>? react = null, string document = Document)
            => ((App.Files.SourceTextGenerator)OpenApiReactGeneration.SetupDebug(document, o => { if (react != null) o.WithReactOptions(react); })).BuildText();

        /// <summary>The written file whose text holds the marker.</summary>
        private static string File(string text, string marker)
            => text.Split("// File: ").Single(f => f.Contains(marker));

        [Fact]
        public void TanStackQueryAddsHooksAndImportsOnlyWhatEachModuleUses()
        {
            var text = Text(r => r.WithTanStackQuery());
            var pets = File(text, "petsApi = {");
            var orders = File(text, "ordersApi = {");

            Assert.Contains("import { useQuery, useMutation } from '@tanstack/react-query';", pets);
            // Hooks are named from the operationId: use plus the PascalCase name for queries, with
            // a Mutation suffix added for mutations.
            Assert.Contains("export function useListPets(", pets);
            Assert.Contains("queryFn: () => petsApi.listPets(", pets);
            Assert.Contains("export function useCreatePetMutation()", pets);
            Assert.Contains("mutationFn: ", pets);
            // The orders module has only a GET, so it imports useQuery alone; the pets module also
            // has a POST and imports both hooks.
            Assert.Contains("import { useQuery } from '@tanstack/react-query';", orders);
            Assert.DoesNotContain("useMutation", orders);
            Assert.DoesNotContain("@tanstack/react-query", Text());
        }

        [Fact]
        public void MethodNameRuleNamesTheBaseFunctions()
        {
            // The rule gets the operation and the default name, so prefixing the lower-cased HTTP
            // method turns listPets into get_listPets.
            var pets = File(Text(r => r.WithMethodNames(ctx => ctx.CurrentOperation.HttpMethod.ToLowerInvariant() + "_" + ctx.DefaultMethodName)), "petsApi = {");

            Assert.Contains("get_listPets: async (", pets);
            Assert.Contains("post_createPet: async (", pets);
        }

        [Fact]
        public void DocumentationWritesJsDocOnTheMethods()
        {
            var pets = File(Text(r => r.WithDocumentation()), "petsApi = {");

            Assert.Contains("/**", pets);
            Assert.Contains(" * Lists the pets", pets);
            Assert.Contains("@param", pets);
            // Without the option no JSDoc block is written, so the block comes only from
            // WithDocumentation.
            Assert.DoesNotContain("/**", File(Text(), "petsApi = {"));
        }

        [Fact]
        public void OptionsObjectThresholdGroupsTheParameters()
        {
            // With a threshold of 2, listPets' two query parameters collapse into one options
            // object, while the default keeps them positional. limit keeps its ? marker in both
            // forms.
            var grouped = File(Text(r => r.WithOptionsObjectThreshold(2)), "petsApi = {");
            var positional = File(Text(), "petsApi = {");

            Assert.Contains("listPets: async (options: { kind: string; limit?: number; })", grouped);
            Assert.Contains("listPets: async (kind: string, limit?: number)", positional);
        }

        [Theory]
        [InlineData("VITE_API_URL", "import.meta.env.VITE_API_URL", "process.env")]
        [InlineData("NEXT_PUBLIC_API_URL", "process.env.NEXT_PUBLIC_API_URL", "declare const process")]
        [InlineData("SHOP_API_URL", "declare const process", "import.meta.env")]
        public void BaseUrlPrefixChoosesHowApiConfigReadsTheVariable(string variable, string expected, string absent)
        {
            // The variable's prefix decides how apiConfig reads it: VITE_ reads import.meta.env
            // and NEXT_PUBLIC_ reads process.env. Any other name declares process itself and never
            // touches import.meta.env.
            var config = File(Text(r => r.WithBaseUrlEnvVar(variable)), "export const apiConfig");

            Assert.Contains(expected, config);
            Assert.DoesNotContain(absent, config);
        }

        [Fact]
        public void ResponseDateTransformationPassesDatePathsToTransformDates()
        {
            var text = Text(r => r.WithResponseDateTransformation());

            // The helper lives in the shared module that exports baseUrl, while each API module
            // passes its own date paths to it.
            Assert.Contains("export function transformDates", File(text, "export { baseUrl }"));
            // getOrder returns Pet, so its call lists the path 'bornAt'.
            Assert.Contains("'bornAt'", File(text, "ordersApi = {"));
            Assert.DoesNotContain("transformDates", Text());

            // A schema that two properties reach gives the date paths of both.
            var visit = Document.Replace("            $ref: '#/components/schemas/Pet'\ncomponents:", "            $ref: '#/components/schemas/Visit'\ncomponents:")
                + "\n    Visit:\n      type: object\n      properties:\n        first:\n          $ref: '#/components/schemas/Pet'\n        second:\n          $ref: '#/components/schemas/Pet'\n";
            // Here getOrder returns Visit, whose two properties both refer to Pet. Each property
            // prefixes bornAt, so the one schema gives two paths rather than one.
            var orders = File(Text(r => r.WithResponseDateTransformation(), visit), "ordersApi = {");
            Assert.Contains("'first.bornAt'", orders);
            Assert.Contains("'second.bornAt'", orders);
        }
        /// <summary>
        /// A bare parameter for the direct writer tests; the location set through SetValidator
        /// decides whether the writer puts it into params or headers.
        /// </summary>
        private static ParameterModel Parameter(string name, ParameterLocation location, bool required, string type)
        {
            var parameter = new ParameterModel { Label = name };
            parameter.SetName(name);
            parameter.SetValidator(location);
            parameter.SetIsRequired(required);
            parameter.SetValueType(new ExtensionResult(type, null));
            return parameter;
        }

        /// <summary>
        /// A minimal GET at /pets, set through SetAccept, with only the given parameters: no body
        /// and no return type.
        /// </summary>
        private static OperationModel Operation(string id, params ParameterModel[] parameters)
        {
            var operation = new OperationModel();
            operation.SetName(id);
            operation.SetHttpMethod("GET");
            operation.SetAccept("/pets");
            operation.SetParameters(parameters.ToList());
            return operation;
        }

        private static string Call(OperationModel operation, ApiSettings settings)
        {
            // Item3 of the signature tuple is the parameter list the writer needs; Item1, the
            // signature text, is checked in the last test.
            var parameters = new OperationSignatureBuilder(new NamingService()).ResolveTypeName(operation, settings).Item3;
            var writer = new TypeScriptOperationWriter(new TemplateOptionsRewriter(new NamingService()), new OperationParameterFilter(), new ReturnTypeNameProvider());
            return writer.BuildOperationCall(operation, settings, parameters);
        }

        [Fact]
        public void MethodNamesTakenInAServiceGetANumber()
        {
            // The used set is shared across both calls and must be. Pets.Get_ById reduces to
            // getById and claims it, so the next operation, also named getById, takes getById2.
            var namer = new ServiceMethodNamer();
            var used = new HashSet<string>();
            var operations = new List<OperationModel> { Operation("Pets.Get_ById"), Operation("getById") };

            Assert.Equal("getById", namer.GenerateUniqueName(operations[0], used, "pets", operations, new ApiSettings()));
            Assert.Equal("getById2", namer.GenerateUniqueName(operations[1], used, "pets", operations, new ApiSettings()));
        }

        [Fact]
        public void QueryParametersGoToParamsAndHeaderParametersToHeaders()
        {
            // limit is an optional query parameter and X-Trace a required header. The variable
            // becomes xTrace, but the header keeps its name and its value is wrapped in String().
            var call = Call(Operation("listPets", Parameter("limit", ParameterLocation.Query, false, "number"), Parameter("X-Trace", ParameterLocation.Header, true, "string")), new ApiSettings());

            Assert.Contains("params: {\n        ...(limit !== undefined && { 'limit': limit })", call);
            Assert.Contains("headers: {\n        ...(xTrace !== undefined && { 'X-Trace': String(xTrace) })", call);
            // With no return type set, the call goes through apiCallVoid.
            Assert.Contains("return apiCallVoid({", call);
        }

        [Fact]
        public void OptionsObjectWithoutRequiredMembersIsOptional()
        {
            var settings = new ApiSettings();
            // A threshold of 1 groups even a single parameter. Since limit is optional, the whole
            // options object becomes optional and each member is read through options?.
            new ReactOptionsBuilder(settings).WithOptionsObjectThreshold(1);
            var operation = Operation("listPets", Parameter("limit", ParameterLocation.Query, false, "number"));

            Assert.Equal("options?: { limit?: number; }", new OperationSignatureBuilder(new NamingService()).ResolveTypeName(operation, settings).Item1);
            Assert.Contains("...(options?.limit !== undefined && { 'limit': options.limit })", Call(operation, settings));
        }
    }
}
