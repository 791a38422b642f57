/*
 * Feeds small OpenAPI documents through SetupDebug and checks the TypeScript text for each kind of
 * schema: object interfaces, string and integer enums, a oneOf union, an allOf extension, a map, a
 * formatted-string alias and arrays. The last test loads a document into ItemGroupingModule
 * directly and checks the operation models it builds.
 */
using System.Linq;
using Annotations;
using Xunit;

namespace EvteNia.TypeScript.OpenApi.React.Tests
{
    /// <summary>Models, enums, unions and aliases written into the document, and the operations.</summary>
    public class ModelEmitterTests
    {
        /// <summary>
        /// Each schema exercises one mapping: Status an enum, labels a Record, Nick a named alias,
        /// PetOrError a union and Dog an allOf extension. listPets has no body; addPet has one.
        /// </summary>
        private const string Yaml = @"openapi: 3.0.1
info: {title: Pets, version: '1'}
paths:
  /pets:
    get:
      operationId: listPets
      tags: [pets]
      parameters:
        - {name: limit, in: query, schema: {type: integer}}
      responses:
        '200':
          description: ok
          content: {application/json: {schema: {type: array, items: {$ref: '#/components/schemas/Pet'}}}}
    post:
      operationId: addPet
      tags: [pets]
      requestBody:
        content: {application/json: {schema: {$ref: '#/components/schemas/Pet'}}}
      responses:
        '200':
          description: ok
          content: {application/json: {schema: {$ref: '#/components/schemas/PetOrError'}}}
components:
  schemas:
    Status: {type: string, enum: [available, sold]}
    Pet:
      type: object
      required: [name]
      properties:
        name: {type: string}
        status: {$ref: '#/components/schemas/Status'}
        labels: {type: object, additionalProperties: {type: string}}
        nick: {$ref: '#/components/schemas/Nick'}
        tags: {type: array, items: {type: string}}
    Nick: {type: string, format: email}
    Error: {type: object, properties: {message: {type: string}}}
    PetOrError:
      oneOf: [{$ref: '#/components/schemas/Pet'}, {$ref: '#/components/schemas/Error'}]
    Dog:
      allOf:
        - {$ref: '#/components/schemas/Pet'}
        - {type: object, properties: {bark: {type: boolean}}}
";

        [Fact]
        public void Document_HoldsTheInterfaceTheEnumTheUnionTheAliasAndTheDictionary()
        {
            string text = ((App.Files.SourceTextGenerator)OpenApiReactGeneration.SetupDebug(Yaml)).BuildText();

            Assert.Contains("export interface Pet", text);
            Assert.Contains("name: string", text);
            Assert.Contains("export enum Status", text);
            Assert.Contains("available", text);
            // A oneOf over two references renders as a union of their type names.
            Assert.Contains("= Pet | Error", text);
            // allOf with a reference plus an inline object becomes an interface extending the
            // referenced one.
            Assert.Contains("interface Dog extends Pet", text);
            Assert.Contains("Record<string, string>", text);
            Assert.Contains("export type Nick = string", text);
            // Only name is required in Pet, so even a property typed by a reference gets the ?
            // marker.
            Assert.Contains("nick?: Nick", text);
            Assert.Contains("tags?: Array<string>", text);
        }

        [Fact]
        public void EnumKeys_ThatClashAfterSanitisingGetNumberedAndKeepTheirValues()
        {
            // in-stock and in_stock both sanitise to the key in_stock. The second gets the suffix
            // _1, and each key keeps its own original value.
            const string yaml = @"openapi: 3.0.1
info: {title: Stock, version: '1'}
paths: {}
components:
  schemas:
    Stock: {type: string, enum: [in-stock, in_stock]}
";
            string text = ((App.Files.SourceTextGenerator)OpenApiReactGeneration.SetupDebug(yaml)).BuildText();

            Assert.Contains("in_stock = 'in-stock'", text);
            Assert.Contains("in_stock_1 = 'in_stock'", text);
        }

        [Fact]
        public void ArrayOfReferencedItems_IsTypedWithTheItemModel()
        {
            const string yaml = @"openapi: 3.0.1
info: {title: Tags, version: '1'}
paths: {}
components:
  schemas:
    Tag: {type: object, properties: {name: {type: string}}}
    Post: {type: object, properties: {tags: {type: array, items: {$ref: '#/components/schemas/Tag'}}}}
";
            string text = ((App.Files.SourceTextGenerator)OpenApiReactGeneration.SetupDebug(yaml)).BuildText();

            Assert.Contains("tags?: Array<Tag>", text);
        }

        [Fact]
        public void IntegerEnum_KeepsItsValues()
        {
            // Numbers cannot be keys, so keys are Value plus the zero-based position: 1 becomes
            // Value0 and 3 becomes Value2.
            const string yaml = @"openapi: 3.0.1
info: {title: Levels, version: '1'}
paths: {}
components:
  schemas:
    Level: {type: integer, enum: [1, 2, 3]}
";
            string text = ((App.Files.SourceTextGenerator)OpenApiReactGeneration.SetupDebug(yaml)).BuildText();

            Assert.Contains("Value0 = 1", text);
            Assert.Contains("Value2 = 3", text);
        }

        [Fact]
        public void Operations_BecomeModelsWithTheirParametersBodyAndResult()
        {
            var module = new ItemGroupingModule();
            // After Load, GetItems holds the operation models, looked up here by operationId.
            module.Load(Yaml);

            var list = module.GetItems().Single(o => o.GetName() == "listPets");
            Assert.Equal("GET", list.GetHttpMethod());
            Assert.Contains("limit", list.GetParameters().Select(p => p.GetName()));
            // listPets has no requestBody, so its Body stays null, while addPet's request body
            // makes its Body non-null.
            Assert.Null(list.Body);

            var add = module.GetItems().Single(o => o.GetName() == "addPet");
            Assert.Equal("POST", add.GetHttpMethod());
            Assert.NotNull(add.Body);
            // addPet responds with PetOrError, so its return type must not fall back to void.
            Assert.NotEqual("void", add.GetReturnType().TypeName);
        }
    }
}
