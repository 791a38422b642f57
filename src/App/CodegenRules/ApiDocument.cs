using System.Collections.Generic;
using App.Extensions;
using App.OpenApi.Filters;
using Builders;

namespace App.CodegenRules
{
    /// <summary>
    /// Type definition document built from resolved items and code items
    /// </summary>
    internal class ApiDocument : RegistrationBuilder<TypeDefinition>, TypeDefinition, IDefinitionBase, INamedTypeBuilder<TypeDefinition>, IClassRegistrar<TypeDefinition>, GenericHost<TypeDefinition>, IObjectTypeBuilder<TypeDefinition>, IFileBuilder<TypeDefinition>, ITypeRegistry<TypeDefinition>, IMapBuilder<TypeDefinition>, IArrayResolver<TypeDefinition>, IDictionaryResolver<TypeDefinition>
    {
        /// <summary>
        /// Initializes a new instance of the ApiDocument class
        /// </summary>
        /// <param name="endpoints">The resolved items</param>
        /// <param name="models">The code items</param>
        /// <param name="basePath">The base path</param>
        public ApiDocument(
            List<ItemResolution> endpoints, 
            List<CodeItem> models, 
            string basePath) : base(endpoints, models, basePath)
        {
        }

        /// <summary>
        /// Factory method for creating ApiDocument instances
        /// </summary>
        protected override TypeDefinition CreateRegistration(
            List<ItemResolution> endpoints, 
            List<CodeItem> models, 
            string basePath)
        {
            // Hands back an ApiDocument rather than the base type, so every document the base
            // class derives from this one keeps this class's behaviour. All three arguments are
            // passed through untouched.
            return new ApiDocument(endpoints, models, basePath);
        }
    }
}
