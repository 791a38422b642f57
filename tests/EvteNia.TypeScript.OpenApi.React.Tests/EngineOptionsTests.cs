/*
 * Tests for the file-writing engine that ServiceCollectionExtensions builds. Each test builds the
 * same in-memory document, changes one option set and runs the engine into a fresh temporary
 * folder. It then reads back every written file, keyed by its forward-slash relative path. Naming
 * tests check file names and folders. File-management tests seed stray or edited files and compare
 * contents or write times across two runs. Diagnostics tests capture log lines through a
 * list-backed logger, and Dispose removes the folder so no test sees another's output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;
using Configuration;
using EvteNia.Core.Options.Fluent;
using Schema.Fluent;
using Xunit;

namespace EvteNia.TypeScript.OpenApi.React.Tests
{
    /// <summary>
    /// The engine that writes a document out as files, as ServiceCollectionExtensions and
    /// HostFactory build it: default naming, the naming rules, file management and diagnostics.
    /// </summary>
    public class EngineOptionsTests : IDisposable
    {
        /// <summary>
        /// A fixed timestamp stamped on a file between two runs. If the second run rewrites the
        /// file, its write time moves away from this value, which is how the overwrite tests tell a
        /// rewrite from a skipped file.
        /// </summary>
        private static readonly DateTime Old = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Unique per test instance, so tests never share a destination. Only the path is built
        /// here: nothing creates the folder until a run or a test writes into it, which the session
        /// test relies on.
        /// </summary>
        private readonly string destination = Path.Combine(Path.GetTempPath(), "evtenia-engine-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The guard is needed because the session test never creates the folder. The recursive
            // delete also removes the nested api and models folders.
            if (Directory.Exists(destination)) Directory.Delete(destination, true);
        }

        /// <summary>Writes a document with two classes (one referring to the other), an enum and a custom file.</summary>
        private void Run(Action<IOptions>? options = null)
            => ServiceCollectionExtensions.CreateBuild(Document(), destination, options, null).Execute();

        /// <summary>
        /// Order must come after the array is created from Pet's result, because Order's member
        /// refers to that array reference rather than to Pet directly.
        /// </summary>
        private static TypeDefinition Document()
        {
            var document = DocumentFactory.CreateDocument();
            var definition = new DefinitionWrapper<TypeDefinition>(document);
            definition.Configure("Pet", (StringClassOptions o) => o.Configure((ISchemaWriter w) => w
                .AddMember(typeof(string), "name")), out ClassDefinitionResult pet);
            // This array is the only way Order reaches Pet, which is why order.ts is expected to
            // hold Array<Pet>.
            definition.CreateArray((ITypeReference)pet, out ArrayReference pets);
            definition.Configure("Order", (StringClassOptions o) => o.Configure((ISchemaWriter w) => w
                .AddMember((ITypeReference)pets, "pets")), out ClassDefinitionResult _);
            definition.AddEnum("PetStatus", (StringEnumOptions o) => o.Configure((ValueWriter w) => w
                .Order("Available", 0).Order("Sold", 1)), out EnumDefinitionResult _);
            // The Configure("petApi", "api") call is what places the file at api/petApi.ts, and
            // the two Add calls are its only content lines.
            definition.AddCustomFile("petApi", (ExtractedItem item) => item
                .Configure("petApi", "api")
                .Configure((IEmitArgs code) => code.Add("export const petApi = {").Add("};")), out TypeDescriptor _);
            return document;
        }

        /// <summary>
        /// Backslashes are turned into slashes so that assertions can index files as
        /// "models/pets/pet.ts" on any platform.
        /// </summary>
        private Dictionary<string, string> Written() => Directory.GetFiles(destination, "*", SearchOption.AllDirectories)
            .ToDictionary(f => Path.GetRelativePath(destination, f).Replace('\\', '/'), File.ReadAllText);

        private string In(string relative) => Path.Combine(destination, relative);

        [Fact]
        public void DefaultNaming_WritesEachTypeToItsKebabCaseFile()
        {
            Run();
            var files = Written();
            // Default naming turns PascalCase type names into kebab-case, so PetStatus lands in
            // pet-status.ts. The custom file keeps the name and folder given in its own Configure
            // call.
            Assert.Contains("export class Pet", files["pet.ts"]);
            Assert.Contains("Array<Pet>", files["order.ts"]);
            Assert.Contains("export enum PetStatus", files["pet-status.ts"]);
            Assert.Contains("export const petApi = {", files["api/petApi.ts"]);
        }

        [Fact]
        public void Session_CollectsTheFilesAsResults_AndWritesNothing()
        {
            // A session has a null destination: ExecuteWithResult hands back the four files (Pet,
            // Order, PetStatus, the custom file) instead of writing them, so the folder must still
            // be absent.
            ServiceCollectionExtensions.CreateSession(Document(), null, null).ExecuteWithResult(out var result);
            var pet = Assert.Single(result.GetItems(), f => f.GetFileName() == "pet.ts");
            Assert.Contains("export class Pet", pet.GetContent());
            Assert.Equal(4, result.GetItems().Count());
            Assert.False(Directory.Exists(destination));
        }

        [Fact]
        public void TypeRule_RenamesTheTypeAndItsFile_WhileANullResultKeepsTheName()
        {
            // The rule returns null for every type but Order, and null keeps the default name. So
            // only Order is renamed, and its file follows the new name as purchase.ts.
            Run(o => o.WithNaming(b => b.Types(c => c.TypeName == "Order" ? "Purchase" : null!)));
            var files = Written();
            Assert.Contains("export class Purchase", files["purchase.ts"]);
            Assert.Contains("export class Pet", files["pet.ts"]);
            Assert.DoesNotContain("order.ts", files.Keys);
        }

        [Fact]
        public void PathRule_MovesTheFileToItsFolder()
        {
            // A folder given with leading and trailing slashes still becomes the relative folder
            // models/pets. Types the rule returns null for stay at the root, as order.ts shows.
            Run(o => o.WithNaming(b => b.Paths(c => c.TypeName == "Pet" ? "/models/pets/" : null!)));
            var files = Written();
            Assert.Contains("export class Pet", files["models/pets/pet.ts"]);
            Assert.Contains("order.ts", files.Keys);
        }

        [Fact]
        public void FileNameRule_RenamesOnlyTheFile_WhileAnEmptyResultKeepsTheName()
        {
            // Unlike the type rule, this one renames only the file: the enum keeps the name
            // PetStatus inside status.ts. The empty string returned for every other type keeps its
            // default file name.
            Run(o => o.WithNaming(b => b.FileNames(c => c.TypeName == "PetStatus" ? "status" : "")));
            var files = Written();
            Assert.Contains("export enum PetStatus", files["status.ts"]);
            Assert.Contains("pet.ts", files.Keys);
        }

        [Fact]
        public void CleanDestination_DeletesWhatTheRunDidNotWrite_AndTheFoldersItEmptied()
        {
            // Seeds a stray file in a subfolder the run never writes to, giving the clean option
            // something to delete.
            Directory.CreateDirectory(In("old"));
            File.WriteAllText(In("old/stray.ts"), "x");
            Run(o => o.WithFileManagement(b => b.CleanDestination()));
            Assert.False(Directory.Exists(In("old")));
            // After cleaning, exactly the four generated files remain; the stray file and the old
            // folder it emptied are both gone.
            Assert.Equal(new[] { "api/petApi.ts", "order.ts", "pet-status.ts", "pet.ts" }, Written().Keys.OrderBy(k => k));
        }

        [Fact]
        public void CleanDirectories_CleansOnlyTheListedFolders()
        {
            Directory.CreateDirectory(In("old"));
            File.WriteAllText(In("old/stray.ts"), "x");
            // This root-level file lies outside the listed folder, showing that cleaning reaches
            // only the folders named in CleanDirectories.
            File.WriteAllText(In("notes.txt"), "kept");
            Run(o => o.WithFileManagement(b => b.CleanDirectories("old")));
            Assert.False(File.Exists(In("old/stray.ts")));
            Assert.True(File.Exists(In("notes.txt")));
        }

        [Fact]
        public void AlwaysOverwrite_RewritesEvenAnUnchangedFile()
        {
            Run();
            // Backdating lets the next assertion detect a rewrite, since any write moves the time
            // away from Old.
            File.SetLastWriteTimeUtc(In("pet.ts"), Old);
            Run(o => o.WithFileManagement(b => b.AlwaysOverwrite()));
            Assert.NotEqual(Old, File.GetLastWriteTimeUtc(In("pet.ts")));
        }

        [Fact]
        public void OnlyWhenModelChanged_RewritesAChangedFile_AndLeavesAnUnchangedOne()
        {
            Run();
            File.SetLastWriteTimeUtc(In("pet.ts"), Old);
            // order.ts now differs from what the model produces, while pet.ts matches it but is
            // backdated. Only the differing file should be rewritten, so pet.ts keeps Old and
            // order.ts gets its class back.
            File.WriteAllText(In("order.ts"), "edited");
            Run(o => o.WithFileManagement(b => b.OnlyWhenModelChanged()));
            Assert.Equal(Old, File.GetLastWriteTimeUtc(In("pet.ts")));
            Assert.Contains("export class Order", File.ReadAllText(In("order.ts")));
        }

        [Fact]
        public void OnlyWhenNew_WritesOnlyMissingFiles_AndReportsNoUpdates()
        {
            Run();
            // One edited file and one missing file: OnlyWhenNew must keep the edit and recreate
            // only pet.ts. That gives a created count of 1 and no updates line in the log.
            File.WriteAllText(In("order.ts"), "edited");
            File.Delete(In("pet.ts"));
            var log = new List<string>();
            Run(o => o.WithFileManagement(b => b.OnlyWhenNew()).WithDiagnostics(b => b.WithLogger(log.Add)));
            Assert.Equal("edited", File.ReadAllText(In("order.ts")));
            Assert.Contains("export class Pet", File.ReadAllText(In("pet.ts")));
            Assert.Contains("[EvteNia] Created files: 1", log);
            Assert.DoesNotContain(log, m => m.Contains("Updated files"));
        }

        [Fact]
        public void TheCallersLogger_GetsTheSummary_AndTheFileLinesOnlyWhenVerbose()
        {
            var quiet = new List<string>();
            Run(o => o.WithDiagnostics(b => b.WithLogger(quiet.Add)));
            // The summary counts all four files whatever the verbosity. Per-file lines such as a
            // Created line ending in .ts appear only with Verbose.
            Assert.Contains("[EvteNia] Total files: 4", quiet);
            Assert.DoesNotContain(quiet, m => m.StartsWith("[EvteNia] Created ") && m.EndsWith(".ts"));

            var verbose = new List<string>();
            // This run writes into the folder the first run already filled, so pet.ts exists and
            // its verbose line reads Updated rather than Created.
            Run(o => o.WithDiagnostics(b => b.Verbose().WithLogger(verbose.Add)));
            Assert.Contains(verbose, m => m.StartsWith("[EvteNia] Updated ") && m.EndsWith("pet.ts"));
        }
    }
}
