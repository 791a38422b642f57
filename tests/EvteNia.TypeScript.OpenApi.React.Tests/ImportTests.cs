/*
 * Builds the debug text for the petstore.yaml copied next to the test assembly. Checks that the
 * store API module imports apiCall through a relative path to the shared http-utils file.
 */
using System;
using System.IO;
using System.Linq;
using App.Files;
using EvteNia.TypeScript.OpenApi.React;
using Xunit;

namespace EvteNia.TypeScript.OpenApi.React.Tests
{
    /// <summary>Imports that the engine writes for the custom files a file depends on.</summary>
    public class ImportTests
    {
        private static readonly string Example = Path.Combine(AppContext.BaseDirectory, "petstore.yaml");

        [Fact]
        public void ApiModuleImportsApiCallFromHttpUtils()
        {
            var text = ((SourceTextGenerator)OpenApiReactGeneration.SetupDebug(Example)).BuildText();
            // The debug text separates files with "// File: " markers, so splitting on them
            // isolates each module; Single fails if no segment, or more than one, holds storeApi.
            var module = text.Split("// File: ").Single(f => f.Contains("export const storeApi"));
            Assert.Contains("import { apiCall } from '../types/http-utils';", module);
        }
    }
}
