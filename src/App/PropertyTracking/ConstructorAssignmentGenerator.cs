/*
 * Builds constructor-body text that assigns constructor parameters to fields named after matched
 * properties. For a given type, it fetches the constructor parameters. For each parameter index,
 * it asks the argument resolver which properties match and drops those already held by the
 * property registry. It then emits one "this.field = param;" line per remaining property that
 * passes the match test. A property qualifies if its value on the resolver's instance is among the
 * resolver's arguments and its type is not an interface, or if it meets the
 * single-interface-parameter rule checked by the static helpers. A null type yields an empty
 * string.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking
{
    internal class ConstructorAssignmentGenerator : DocumentationProvider
    {
        private readonly IArgumentResolver argumentResolver;
        private readonly PropertyRegistryBase propertyRegistry;
        private readonly IAliasSource referenceTypeSource;
        private readonly IConstructorLookup constructorLookup;

        public ConstructorAssignmentGenerator(
             IArgumentResolver argumentResolver
            , PropertyRegistryBase propertyRegistry
            , IAliasSource referenceTypeSource
            , IConstructorLookup constructorLookup
            )
        {
            this.argumentResolver = argumentResolver;
            this.propertyRegistry = propertyRegistry;
            this.referenceTypeSource = referenceTypeSource;
            this.constructorLookup = constructorLookup;
        }

        public string GenerateAssignments(Type? type)
        {
            if (type == null) {
                return string.Empty;
            }
             
            var parameters = constructorLookup.GetConstructorParameters(type);
            
            var content = new StringBuilder();
            //iterate all parameters
            for (var i = 0; i < parameters.Length; i++)
            {
                var creationResult = argumentResolver.ResolveArguments(type, i);

                //try find related properties set
                var propertiesFound = creationResult.MatchedProperties
                    .Where(p => !propertyRegistry.Contains(p));

                var paramFound = parameters[i];

                foreach (var propInfo in propertiesFound)
                {
                    
                    // && binds tighter than ||, so this reads as (non-interface type and its value
                    // on the resolver's instance appears in the resolved arguments) or the
                    // interface rule. Contains compares the values with their default equality.
                    var isControlPropRelatedToAllowedControlField = !propInfo.PropertyType.IsInterface && creationResult.Arguments.Contains(propInfo.GetValue(creationResult.InstanceValue)) || TryGetSingleInterfaceCtrParam(propInfo, type, parameters);

                    if (isControlPropRelatedToAllowedControlField)
                    {
                        // The field name is the property name with its first character lowered.
                        // For example, property Logger and parameter logger give "this.logger =
                        // logger;". Every qualifying property for this index gets its own line
                        // naming the same parameter.
                        var code = $"this.{TryToFirstCharacterLowerCase(propInfo.Name)} = {paramFound.Name};";

                        content.AppendLine(code);
                    }

                }

            }

            return content.ToString();
        }

        //if this property type is interface, and if this type has the matching properties count and types
        //then try find it match in ctor params
        private static bool TryGetSingleInterfaceCtrParam(PropertyInfo propInfo, Type type, ParameterInfo[] parameters)
        {
            // True only when all four conditions hold. The property type is an interface. Exactly
            // one property of its declaring type has that type and is declared on type itself.
            // Exactly one constructor parameter has that type. No loaded concrete class implements
            // the interface. A null DeclaringType makes the count comparison false.
            return
                propInfo.PropertyType.IsInterface
                && propInfo.DeclaringType
                    ?.GetProperties()
                    .Count(p => p.PropertyType == propInfo.PropertyType
                                && p.DeclaringType == type)
                == 1
                && parameters.Count(p => p.ParameterType == propInfo.PropertyType)
                == 1
                && TryResolveMatchingControlFieldType(propInfo.PropertyType)
                   == null;
        }

        private static Type? TryResolveMatchingControlFieldType(Type type)
        {
            try
            {
                // Scans every type of every loaded assembly for the first non-interface,
                // non-abstract type assignable to the given type. Any exception during the scan,
                // such as one thrown by GetTypes, yields null, which the caller reads the same as
                // finding no implementation.
                return AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(x => x.GetTypes())
                    .FirstOrDefault(x =>
                        !x.IsInterface && !x.IsAbstract && type.IsAssignableFrom(x)); ;
            }
            catch
            {
                return null;
            }
        }

        private static string TryToFirstCharacterLowerCase(string str)
        {
            // Only the first character is lowered, using the current culture's rules; the rest of
            // the name is kept as given.
            return str.Substring(0, 1).ToLower() + str.Substring(1);
        }
    }
}
