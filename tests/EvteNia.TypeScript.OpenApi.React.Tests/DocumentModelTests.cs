/*
 * Checks, through the generator-facing Definition wrapper, that registrations reach the schema
 * root the engine reads. Classes and named types become models with their properties, and enums
 * keep their member orders and string names. Array and dictionary references resolve to List<> and
 * Dictionary<,> over the registered type without becoming models. Custom files become paths with
 * parts and dependencies, and template types are named by their template. Each test builds a fresh
 * document with NewDocument, so no state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Codegen;
using App.Extensions;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using App.PropertyTracking;
using Builders;
using Configuration;
using Schema.Fluent;
using Xunit;

namespace EvteNia.TypeScript.OpenApi.React.Tests
{
    /// <summary>
    /// The document model: what the generators register through DocumentFactory's document
    /// lands in the schema root that the engine reads (its Models and Paths).
    /// </summary>
    public class DocumentModelTests
    {
        /// <summary>
        /// Color, IDisposable and Box give the Include test one enum, one interface and one class.
        /// </summary>
        public enum Color { Red, Green }

        /// <summary>
        /// Box has exactly one public property, which the last test expects to be the only one
        /// found.
        /// </summary>
        public class Box
        {
            public string Label { get; set; } = "";
        }

        /// <summary>The document as the generators see it, and its schema root as the engine sees it.</summary>
        private static (Definition Definition, ISchemaRoot Root) NewDocument()
        {
            var wrapper = new DefinitionWrapper<TypeDefinition>(DocumentFactory.CreateDocument());
            // Casting to ISchemaContainer gives the root that the tests expect the wrapper's
            // registrations to reach, so assertions on Root see what calls on Definition
            // registered.
            return (wrapper, ((ISchemaContainer)wrapper).GetSchemaRoot());
        }

        /// <summary>
        /// Handles from out parameters are cast to RecordWrapper to reach the type they stand for;
        /// a handle of another kind makes the cast throw InvalidCastException, which fails the
        /// test.
        /// </summary>
        private static ItemSink TypeOf(ITypeReference reference) => ((RecordWrapper)reference).Source.Relationship;

        [Fact]
        public void Class_WithProperties_IsAModelOfTheRoot()
        {
            var (definition, root) = NewDocument();

            definition.Configure("Pet", (StringClassOptions options) => options.Configure((ISchemaWriter writer) => writer
                .AddMember(typeof(string), "name")
                .AddMember(typeof(int), "age", optional: true)), out ClassDefinitionResult pet);

            ItemResolution entry = Assert.Single(root.Models);
            // The out handle must name the very type registered as the model, not an equal copy.
            Assert.Same(entry.Relationship, TypeOf(pet));
            Assert.Equal("Pet", entry.Relationship.Name);
            Assert.True(entry.Relationship.IsClass);
            // Filtering by DeclaringType keeps only members declared on Pet itself, so inherited
            // members stay out of the ordered comparison.
            var properties = entry.Relationship.GetProperties().Where(p => p.DeclaringType == entry.Relationship).ToList();
            Assert.Equal(new[] { "name", "age" }, properties.Select(p => p.Name));
            // The optional age is still expected as typeof(int), not as a nullable type.
            Assert.Equal(new[] { typeof(string), typeof(int) }, properties.Select(p => p.PropertyType));
        }

        [Fact]
        public void NamedType_IsAnInterface()
        {
            var (definition, root) = NewDocument();

            // Even an empty configuration through Endpoint options, with an IImplementation
            // handle, yields an interface model.
            definition.Configure("Tag", (Endpoint endpoint) => { }, out IImplementation _);

            Assert.True(Assert.Single(root.Models).Relationship.IsInterface);
        }

        [Fact]
        public void Enum_KeepsItsMembersAndStringValues()
        {
            var (definition, root) = NewDocument();

            definition.AddEnum("Status", (StringEnumOptions options) => options
                .Configure((ValueWriter writer) => writer.Order("Available", 0).Order("Sold", 1))
                .Reset()
                .Name("Sold", "sold-out"), out EnumDefinitionResult _);

            ItemResolution entry = Assert.Single(root.Models);
            Assert.True(entry.Relationship.IsEnum);
            // Both members keep the orders given to Order, 0 and 1.
            Assert.Equal(new Dictionary<string, int?> { ["Available"] = 0, ["Sold"] = 1 }, entry.GetIndexOrders());
            Assert.True(entry.GetIsRowVersion());
            // Only Sold was renamed, so only Sold is looked up among the string annotations.
            Assert.Equal("sold-out", entry.GetStringAnnotations()["Sold"]);
        }

        [Fact]
        public void ArrayAndDictionaryReferences_NameTheRegisteredType_AndAreNoModels()
        {
            var (definition, root) = NewDocument();
            // Configure with a name alone registers an empty class Pet.
            definition.Configure("Pet", out ClassDefinitionResult pet);

            definition.CreateArray((ITypeReference)pet, out ArrayReference pets);
            definition.ResolveDictionary(typeof(string), (ITypeReference)pet, out CodeTypeReference petsByName);
            definition.Configure("Shop", (StringClassOptions options) => options.Configure((ISchemaWriter writer) => writer
                .AddMember((ITypeReference)pets, "pets")
                .AddMember((ITypeReference)petsByName, "petsByName")), out ClassDefinitionResult _);

            // The array and dictionary references are not added to Models; only Pet and Shop
            // appear, in registration order.
            Assert.Equal(new[] { "Pet", "Shop" }, root.Models.Select(m => m.Relationship.Name));
            var shop = root.Models[1].Relationship.GetProperties().ToDictionary(p => p.Name, p => p.PropertyType);
            // A property type is cast to ItemSink to reach its UnderlyingType; for pets that is
            // List<> whose argument is the same Pet type the handle names.
            Type list = ((ItemSink)shop["pets"]).UnderlyingType;
            Assert.Equal(typeof(List<>), list.GetGenericTypeDefinition());
            Assert.Same(TypeOf(pet), list.GetGenericArguments().Single());
            // The dictionary keeps string as its key and the same Pet instance as its value.
            Type map = ((ItemSink)shop["petsByName"]).UnderlyingType;
            Assert.Equal(typeof(Dictionary<,>), map.GetGenericTypeDefinition());
            Assert.Equal(typeof(string), map.GetGenericArguments()[0]);
            Assert.Same(TypeOf(pet), map.GetGenericArguments()[1]);
        }

        [Fact]
        public void CustomFile_WithParts_IsAPathOfTheRoot()
        {
            var (definition, root) = NewDocument();
            // An empty configuration still registers http-utils as a path, and its handle can then
            // be added to another file.
            definition.AddCustomFile("http-utils", (ExtractedItem item) => { }, out TypeDescriptor utils);

            definition.AddCustomFile("petApi", (ExtractedItem item) => item
                .Configure("petApi", "api")
                .Configure((IEmitArgs code) => code
                    .Add(utils)
                    .Add("export const petApi = {")
                    .Add("};")), out TypeDescriptor _);

            // Paths keep registration order; the plain strings become the file's items in order,
            // while the utils handle is expected among its custom files instead.
            Assert.Equal(new[] { "http-utils", "petApi" }, root.Paths.Select(p => p.GetName()));
            CodeItem file = root.Paths[1];
            Assert.Equal("api", file.GetPath());
            Assert.Equal(new[] { "export const petApi = {", "};" }, file.Items.Select(i => i.GetName()));
            // The dependency is the same path object as the registered http-utils.
            Assert.Same(root.Paths[0], Assert.Single(file.GetCustomFiles()));
        }

        [Fact]
        public void CustomType_FromATemplate_NamesItselfByTheTemplate_AndKeepsItsPlaceholders()
        {
            var (definition, _) = NewDocument();

            // The template string, placeholder included, becomes the type's Name.
            definition.Build(options => options.Configure("Record<string, $value>", writer => writer.AddPlaceholder("$value", typeof(int))), out ExtensionResult result);

            Assert.Equal("Record<string, $value>", result.Name);
            ItemInfo placeholder = Assert.Single(result.GetBundle().GetItems());
            Assert.Equal(("$value", typeof(int)), (placeholder.Name, placeholder.TargetType));
            // Two custom types stay apart even with one template: the engine's lists of types must
            // not merge them.
            definition.Build(options => options.Configure("Record<string, $value>", writer => writer.AddPlaceholder("$value", typeof(string))), out ExtensionResult other);
            // ExtensionResult.Equals compares references only, so these differ even though their
            // templates match.
            Assert.NotEqual<Type>(result, other);
            // A null configure callback is expected to throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => definition.Build(null!, out ExtensionResult _));
        }

        [Fact]
        public void NestedGroup_WritesIntoTheSameRoot_UnderItsPath()
        {
            var (definition, root) = NewDocument();

            // The group gets a nested Definition; its Pet lands in the same root's Models with the
            // group name as its schema name.
            definition.AddCustomFile("models", (Definition group) => group.Configure("Pet", out ClassDefinitionResult _));

            Assert.Equal("models", Assert.Single(root.Models).GetSchemaName());
        }

        [Fact]
        public void Include_ReachedByReflection_RegistersEnumsInterfacesAndClasses()
        {
            var list = new ItemList(new List<ItemResolution>(), new List<CodeItem>(), null!);

            // TypeSourceCollector reaches roots other than ItemList by this lookup.
            typeof(ItemList).GetMethod("Include", new[] { typeof(Type[]) })!
                .Invoke(list, new object[] { new[] { typeof(Color), typeof(IDisposable), typeof(Box) } });

            // Models keep the order of the types passed: enum, interface, class.
            Assert.Equal(new[] { typeof(Color), typeof(IDisposable), typeof(Box) }, list.Models.Select(m => m.Relationship.UnderlyingType));
            Assert.True(list.Models[0].Relationship.IsEnum);
            Assert.True(list.Models[1].Relationship.IsInterface);
            // Box's single property, Label, is the only property expected.
            Assert.Equal("Label", Assert.Single(list.Models[2].Relationship.GetProperties()).Name);
        }
    }
}
