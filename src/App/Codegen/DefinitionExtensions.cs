#nullable enable
using System;
using App.Bootstrap;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace App.Codegen
{
    /// <summary>
    /// Thin checked entry points that validate arguments and then hand the definition to the
    /// matching builder interface; the settings argument is accepted by every method but never read
    /// here.
    /// </summary>
    internal class DefinitionExtensions : BuilderBase
    {
        /// <summary>
        /// Add a named type to the OpenApi definition
        /// </summary>
        /// <param name="definition">The OpenApi definition</param>
        /// <param name="typeName">The type name</param>
        /// <param name="settings">The API settings</param>
        /// <param name="builderAction">The builder action (to construct the type)</param>
        /// <param name="implementation">The type</param>
        public void DefineType(
            TypeDefinition definition, 
            string typeName, 
            ApiSettings settings, 
            Action<Endpoint>? builderAction,
            out IImplementation implementation)
        {
            // Checks run before the cast, so a null definition raises ArgumentNullException rather
            // than a NullReferenceException from the cast.
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            // Whitespace-only names such as "  " are rejected as well as null and empty ones. The
            // definition is then cast to INamedTypeBuilder, so a definition not implementing it
            // throws InvalidCastException. A null builder action becomes a no-op through the
            // null-conditional call.
            if (string.IsNullOrWhiteSpace(typeName))
            {
                throw new ArgumentException(@"Type name cannot be null or empty", nameof(typeName));
            }

            ((INamedTypeBuilder<TypeDefinition>)definition).Configure(typeName, item => builderAction?.Invoke(item), out implementation);
        }

        /// <summary>
        /// Add an enum type to the OpenApi definition
        /// </summary>
        /// <param name="definition">The OpenApi definition</param>
        /// <param name="enumType">The type as a <see cref="T:System.Type"></see></param>
        /// <param name="settings">The API settings</param>
        /// <param name="builderAction">The builder action (to construct the enum)</param>
        /// <param name="enum">The type</param>
        public void DefineEnum(
            TypeDefinition definition, 
            Type enumType, 
            ApiSettings settings, 
            Action<EnumBuilder>? builderAction,
            out EnumDefinitionResult @enum)
        {
            // An enum is keyed by its Type, so only null is checked. The definition must also be a
            // GenericHost, or the cast throws.
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (enumType == null)
            {
                throw new ArgumentNullException(nameof(enumType));
            }

            ((GenericHost<TypeDefinition>)definition).AddEnum(enumType, item => builderAction?.Invoke(item), out @enum);
        }

        /// <summary>
        /// Add a class type to the OpenApi definition
        /// </summary>
        /// <param name="definition">The OpenApi definition</param>
        /// <param name="classType">The type as a <see cref="T:System.Type"></see></param>
        /// <param name="settings">The API settings</param>
        /// <param name="builderAction">The builder action (to construct the class)</param>
        /// <param name="class">The type</param>
        public void DefineClass(
            TypeDefinition definition,
            Type classType,
            ApiSettings settings, 
            Action<ClassBuilder>? builderAction,
            out ClassDefinitionResult @class)
        {
            // The definition must implement IClassRegistrar, or the cast below throws
            // InvalidCastException. A null builder action is allowed and does nothing.
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (classType == null)
            {
                throw new ArgumentNullException(nameof(classType));
            }

            ((IClassRegistrar<TypeDefinition>)definition).Configure(classType, item => builderAction?.Invoke(item), out @class);
        }

        /// <summary>
        /// Generates a new file as part of the OpenApi definition
        /// </summary>
        /// <param name="definition">The OpenApi definition</param>
        /// <param name="fileName">The file name</param>
        /// <param name="path">The file path</param>
        /// <param name="settings">The API settings</param>
        /// <param name="builderAction">Builder action applied to the extracted item</param>
        /// <param name="file">The resulting type descriptor</param>
        public void DefineFile(
            TypeDefinition definition,
            string fileName, 
            string path,
            ApiSettings settings, 
            Action<ExtractedItem> builderAction, 
            out TypeDescriptor file)
        {
            // Unlike the other methods, this one requires a builder action. The path argument is
            // not validated and is not passed on.
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException(@"File name cannot be null or empty", nameof(fileName));
            }

            // The wrapper calls the action directly without a null check, so null must be rejected
            // here.
            if (builderAction == null)
            {
                throw new ArgumentNullException(nameof(builderAction));
            }

            ((IFileBuilder<TypeDefinition>)definition).AddCustomFile(fileName, item => builderAction(item), out file);
        }
    }
}
