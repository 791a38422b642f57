/*
 * Decides whether a property of a type should be included for initialization tracking.
 * IsPropertyIncluded resolves the type's configuration node and swaps in a replacement property if
 * one is configured. It then applies a per-property rule, matched by name, through
 * IsIncludedByMode, or falls back to the type-level check in IsTypeIncluded. Both paths consult
 * the known-type rules. The type-level path also depends on the registration's generation setting
 * and on its ShouldIncludeType delegate, which is captured at construction.
 */
namespace App.PropertyTracking
{
    internal class PropertyInclusionFilter : App.Extensions.IPropertyFilter
    {
        readonly Annotations.ContextRegistration contextRegistration;
        readonly App.Extensions.ITypeDescriptorProvider typeDescriptorProvider;
        readonly Annotations.IKnownTypeRules knownTypeRules;
        readonly System.Func<System.Type, bool> typeFilter;

        public PropertyInclusionFilter
            (
                Annotations.ContextRegistration registration,
                App.Extensions.ITypeDescriptorProvider descriptorProvider,
                Annotations.IKnownTypeRules rules
            )
        {
            contextRegistration = registration;
            typeDescriptorProvider = descriptorProvider;
            knownTypeRules = rules;
            // IsTypeIncluded treats a null delegate, or a false result from it, as exclusion
            // unless generation is set to All.
            typeFilter = registration.ShouldIncludeType;
        }

        public bool IsPropertyIncluded
            (
                System.Type type,
                System.Reflection.PropertyInfo property
            )
        {
            var resolution = typeDescriptorProvider.ResolveNode(type);
            System.Reflection.PropertyInfo matchedProperty;
            // Finds a replace config whose configured property equals the requested one and uses
            // its replacement from here on; with no node or no match, the original property stays.
            matchedProperty = resolution == null ? null : System.Linq.Enumerable.FirstOrDefault(resolution.ReplacePropertyConfigs, descriptor => descriptor.GetConfiguredProperty() == property)?.GetReplacementValue();

            var resolvedProperty = matchedProperty ?? property;
            var propertyType = resolvedProperty.PropertyType;

            Builders.PropertyRule rule;
            // Initialization rules are matched by name against the resolved property, so a
            // replaced property is looked up under the replacement's name.
            rule = resolution == null ? null : resolution.InitializePropertyConfigs == null ? null : System.Linq.Enumerable.FirstOrDefault(resolution.InitializePropertyConfigs, propertyRule => propertyRule.GetConfiguredProperty().Name == resolvedProperty.Name);
            var matchingRule = rule;
            if (matchingRule != null)
            {
                return IsIncludedByMode(matchingRule.GetInitializationMode(), type, resolvedProperty, propertyType);
            }

            // Without a rule, the decision depends only on the property's type.
            return IsTypeIncluded(propertyType);
        }

        bool IsIncludedByMode
            (
                App.Extensions.PropertyMode mode,
                System.Type declaringType,
                System.Reflection.PropertyInfo property,
                System.Type propertyType
            )
        {
            // A property declared on an interface is never included through a rule.
            if (declaringType.IsInterface)
            {
                return false;
            }

            // The type must qualify before the mode matters. A known type qualifies only if its
            // rules require initialization. Any other type qualifies if it is a non-nullable
            // generic collection or is neither an interface nor a generic parameter.
            if (!(knownTypeRules.IsKnownType(propertyType) ? knownTypeRules.RequiresInitialization(propertyType) : (!App.Extensions.TypeExtensions.IsNullableType(propertyType) && App.Extensions.TypeExtensions.IsGenericCollection(propertyType)) || (!propertyType.IsInterface && !propertyType.IsGenericParameter)))
            {
                return false;
            }

            switch (mode)
            {
                case App.Extensions.PropertyMode.Optional:
                    // Optional excludes the property even when its type qualifies.
                    return false;

                case App.Extensions.PropertyMode.Manual:
                    return true;

                // Required currently behaves the same as Manual here.
                case App.Extensions.PropertyMode.Required:
                    return true;

                case App.Extensions.PropertyMode.IncludeOnClass:
                    return !declaringType.IsInterface;

                default:
                    return false;
            }
        }

        public bool IsTypeIncluded
            (
                System.Type type
            )
        {
            // Known types that need no initialization, and enums, are excluded first.
            if ((knownTypeRules.IsKnownType(type) && !knownTypeRules.RequiresInitialization(type)) || IsEnumSafe(type))
            {
                return false;
            }

            // A non-nullable generic collection or a concrete, non-generic-parameter type is
            // included when generation is All or the filter accepts it; an ItemSink is passed to
            // the filter as its underlying type.
            return (!App.Extensions.TypeExtensions.IsNullableType(type) && App.Extensions.TypeExtensions.IsGenericCollection(type)) || (!IsInterfaceSafe(type) && !IsGenericParameterSafe(type)) ? contextRegistration.InterfaceGeneration == App.Extensions.GenerationSettings.All || typeFilter?.Invoke(type is App.Extensions.ItemSink sink ? sink.UnderlyingType : type) == true : false;
        }

        /// <summary>
        /// A type whose IsEnum throws NotSupportedException counts as not an enum; the two helpers
        /// below handle their properties the same way.
        /// </summary>
        private static bool IsEnumSafe(System.Type type)
        {
            try
            {
                return type.IsEnum;
            }
            catch (System.NotSupportedException)
            {
                return false;
            }
        }

        private static bool IsInterfaceSafe(System.Type type)
        {
            try
            {
                return type.IsInterface;
            }
            catch (System.NotSupportedException)
            {
                return false;
            }
        }

        private static bool IsGenericParameterSafe(System.Type type)
        {
            try
            {
                return type.IsGenericParameter;
            }
            catch (System.NotSupportedException)
            {
                return false;
            }
        }
    }
}
