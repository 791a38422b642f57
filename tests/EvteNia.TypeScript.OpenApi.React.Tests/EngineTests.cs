/*
 * Runs the whole OpenAPI-to-React pipeline on a small inline document:
 * OpenApiReactGeneration.Setup writes into a temporary folder, and the test checks the files. A
 * second test compares those files with the single text that SetupDebug builds, so the written
 * files and the in-memory form must stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Files;
using Xunit;

namespace EvteNia.TypeScript.OpenApi.React.Tests
{
    /// <summary>The engine that writes the document out as files.</summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// PetStatus is a string enum, and Pet refers to it through a $ref on a property outside
        /// its required list. The Pets tag on getPet matches the pets.api.ts file and the petsApi
        /// name that the first test expects.
        /// </summary>
        private const string Document = """
            openapi: 3.0.3
            info:
              title: Shop
              version: '1'
            paths:
              /pets/{petId}:
                get:
                  tags: [Pets]
                  operationId: getPet
                  parameters:
                    - name: petId
                      in: path
                      required: true
                      schema:
                        type: integer
                  responses:
                    '200':
                      description: ok
                      content:
                        application/json:
                          schema:
                            $ref: '#/components/schemas/Pet'
            components:
              schemas:
                PetStatus:
                  type: string
                  enum: [available, sold]
                Pet:
                  type: object
                  required: [name]
                  properties:
                    name:
                      type: string
                    status:
                      $ref: '#/components/schemas/PetStatus'
            """;

        private readonly string destination = Path.Combine(Path.GetTempPath(), "evtenia-engine-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(destination)) Directory.Delete(destination, true);
        }

        private Dictionary<string, string> Written() => Directory.GetFiles(destination, "*", SearchOption.AllDirectories)
            .ToDictionary(f => Path.GetRelativePath(destination, f).Replace('\\', '/'), File.ReadAllText);

        [Fact]
        public void ClassEnumAndCustomFileAreWrittenUnderTheDefaultNaming()
        {
            OpenApiReactGeneration.Setup(Document, destination).Execute();

            var files = Written();
            Assert.Contains("export interface Pet", files["types/pet.ts"]);
            // status is not in Pet's required list, so it is optional, and it is typed by the enum
            // name rather than as string.
            Assert.Contains("status?: PetStatus;", files["types/pet.ts"]);
            Assert.Contains("sold = 'sold'", files["types/pet-status.ts"]);
            // The custom file is named by the naming rules, and its type-name token is replaced.
            Assert.Contains("export const petsApi = {", files["api/pets.api.ts"]);
        }

        [Fact]
        public void TextFormHoldsWhatSetupWrites()
        {
            OpenApiReactGeneration.Setup(Document, destination).Execute();
            var text = ((SourceTextGenerator)OpenApiReactGeneration.SetupDebug(Document)).BuildText();

            // Each written file, trimmed of surrounding whitespace, must appear verbatim in the
            // debug text, so a change to one form without the other fails here.
            Assert.All(Written().Values, content => Assert.Contains(content.Trim(), text));
        }
    }
}
