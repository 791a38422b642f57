/*
 * Writes the declaration text for one type in three parts. The first is a type declaration
 * rendered from scan options derived from what kind of type it is. The second is an optional
 * constructor signature for classes and structs. The third is a heritage clause listing an
 * eligible base type and the interfaces that pass the filter. Each part comes from an injected
 * formatter and is appended in that order. The part for an enum is only the declaration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using Annotations;

using App.Extensions;
using Builders;

namespace App.Files
{
    internal class TypeDeclarationWriter
    : ITypeDeclarationWriter
    {
        private readonly ContextRegistration contextRegistration;
        private readonly ITypeFilter typeFilter;
        private readonly ITypeNameMapper typeNameMapper;
        private readonly ITypeNameFormatter typeNameFormatter;
        private readonly ILogSink logSink;
        private readonly IInterfaceSource interfaceSource;
        private readonly IKnownTypeRules knownTypeRules;
        private readonly IDeclarationFormatter declarationFormatter;
        private readonly Annotations.ILogger logger;
        private readonly IConstructorFormatter constructorFormatter;
        private readonly IConstructorLookup constructorLookup;
        private readonly ITypeNameProvider typeNameProvider;


        public TypeDeclarationWriter( ContextRegistration contextRegistration, ITypeFilter typeFilter, ITypeNameMapper typeNameMapper, ITypeNameFormatter typeNameFormatter, ILogSink logSink, IInterfaceSource interfaceSource, IKnownTypeRules knownTypeRules, IDeclarationFormatter declarationFormatter, Annotations.ILogger logger, IConstructorFormatter constructorFormatter, IConstructorLookup constructorLookup, ITypeNameProvider typeNameProvider )
        {
            this.contextRegistration = contextRegistration;
            this.typeFilter = typeFilter;
            this.typeNameMapper = typeNameMapper;
            this.typeNameFormatter = typeNameFormatter;
            this.logSink = logSink;
            this.interfaceSource = interfaceSource;
            this.knownTypeRules = knownTypeRules;
            this.declarationFormatter = declarationFormatter;
            this.logger = logger;
            this.constructorFormatter = constructorFormatter;
            this.constructorLookup = constructorLookup;
            this.typeNameProvider = typeNameProvider;
        }

        public string WriteDeclaration( Type type )
        {
            StringBuilder builder = new StringBuilder();
            string typeName = typeNameProvider.GetOverloadSuffix( type );

            // The scan flags follow the type's kind: nested members for interfaces, private
            // members for non-abstract classes, interfaces for enums, and abstract members for
            // abstract types that are not static classes.
            ScanOptions scanOptions = (

                new ScanOptions
                {
                    IncludeNested = type.IsInterface,
                    IncludePrivate = ( type.IsClass ) && ( !type.IsAbstract ),
                    IncludeInterfaces = type.IsEnum,
                    IncludeAbstract = type.IsAbstract && !IsStaticClass( type ),
                    NamePrefix = type.Name,
                    NameSuffix = typeNameFormatter.RenderTypeName( type, 0 ),
                    BaseType = type,
                    Label = typeName
                }
            );

            builder.Append( declarationFormatter.RenderTypeDeclaration( scanOptions ) );
            // A constructor signature is added only for types that are neither enums nor
            // interfaces, only when the logger enables constructors, and only when the lookup
            // returns at least one parameter.
            if(( !type.IsEnum ) && ( !type.IsInterface ) && logger.EmitConstructors())
            {
                ParameterInfo[] parameters = constructorLookup.GetConstructorParameters( type );
                if(( parameters != null ) && ( parameters.Length > 0 ))
                {
                    ConstructorContext constructorContext = (
                        new ConstructorContext
                        {
                            Name = type.Name,
                            Parameters = parameters.Select( parameter => new ParameterDescriptor
                                                            {
                                                                Name = parameter.Name ?? string.Empty,
                                                                TypeName = typeNameMapper.FormatType( parameter.ParameterType ),
                                                                DefaultValue = string.Empty,
                                                                IsNullable = ( (object)parameter is ComponentDefinition component ) ? ( component.IsOptional ) : ( false )
                                                            } ).ToList()
                        }
                    );
                    builder.Append( constructorFormatter.FormatSignature( constructorContext ) );
                }
            }

            if(!type.IsEnum)
            {
                // The render depth starts at one plus the number of generic arguments, so a type
                // with two generic arguments starts at 3.
                int depth = ( type.IsGenericType ? ( type.GenericTypeArguments.Length + 1 ) : ( 1 ) );
                // The base type is named only when it exists, is not a known type and is not
                // excluded; interfaces have no base type, so they never get one.
                bool hasBaseType = ( type.BaseType != null ) && ( !knownTypeRules.IsKnownType( type.BaseType ) ) && ( !typeFilter.IsExcluded( type.BaseType ) );
                string? baseTypeName = null;
                if(hasBaseType)
                {
                    baseTypeName = typeNameFormatter.RenderTypeName( type.BaseType!, depth );
                }

                Type[] baseInterfaces = ( type.BaseType != null ) ? ( type.BaseType.GetInterfaces() ) : ( Array.Empty<Type>() );
                List<Type> allowedInterfaces = interfaceSource.ResolvedTypes;
                // Interfaces pass when they are not excluded and are allowed, either because all
                // interfaces are generated or because they match an allowed type directly or by
                // generic definition. Interfaces the base type already implements are then
                // dropped.
                List<Type> interfaces = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(System.Linq.Enumerable.Where(System.Linq.Enumerable.Where(type.GetInterfaces(), candidate => !typeFilter.IsExcluded(candidate)),
                                                                 candidate => contextRegistration.InterfaceGeneration == GenerationSettings.All || ( Enumerable.Any<Type>(allowedInterfaces, allowed => App.Extensions.TypeExtensions.IsEquivalentTo( allowed, candidate )
                                                                                                                                                                                                                                                  ) || ( candidate.IsGenericType && allowedInterfaces.Contains( candidate.GetGenericTypeDefinition() ) ) )),
                                                                 candidate => !baseInterfaces.Contains( candidate ) ));
                List<string> interfaceNames = new List<string>();
                for(int index = 0; index < interfaces.Count; index++)
                {
                    // Depth is incremented before each render, so with a starting depth of 1 the
                    // first two interfaces are rendered at depths 2 and 3.
                    interfaceNames.Add( typeNameFormatter.RenderTypeName( interfaces[index], ++depth ) );
                }

                RuleOptions ruleOptions = (
                    new RuleOptions
                    {
                        IsEnabled = !type.IsInterface,
                        RulePattern = baseTypeName,
                        Tags = interfaceNames,
                        AppliesTo = type,
                        IsRequired = false
                    }
                );

                builder.Append( declarationFormatter.RenderHeritageClause( ruleOptions ) );
            }

            return builder.ToString();
        }

        /// <summary>
        /// Static classes are written to metadata as both abstract and sealed, which is what these
        /// flag tests detect.
        /// </summary>
        private static bool IsStaticClass( Type type )
        {
            return
            (
                ( type.Attributes.HasFlag( TypeAttributes.Abstract ) )
                && ( type.Attributes.HasFlag( TypeAttributes.Sealed ) )
                && ( type.Attributes.HasFlag( TypeAttributes.AnsiClass ) )
            );
        }
    }
}
