/*
 * Creates an instance of a type for one chosen constructor parameter and finds the properties that
 * hold that parameter's value. ResolveArguments gets the parameter list from the constructor
 * lookup, asks the instance resolver for each value, and has the object factory build the
 * instance. If the type descriptor provider has relationship configs for the type, that result is
 * replaced by plain placeholder objects and a single PropertyAccessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Annotations;
using App.Extensions;
using Builders;

namespace App.Files
{
    internal class ArgumentResolver : IArgumentResolver
    {
        private readonly ITypeDescriptorProvider _typeProvider;
        private readonly IObjectFactory _instanceProvider;
        private readonly IInstanceResolver _constructorProvider;
        private readonly IConstructorLookup _constructorInfoProvider;

        public ArgumentResolver(ITypeDescriptorProvider typeProvider, IObjectFactory instanceProvider, IInstanceResolver constructorProvider, IConstructorLookup constructorInfoProvider)
        {
            _typeProvider = typeProvider;
            _instanceProvider = instanceProvider;
            _constructorProvider = constructorProvider;
            _constructorInfoProvider = constructorInfoProvider;
        }

        public InstanceCreationResult ResolveArguments(System.Type schema, int parameterIndex)
        {
            var constructorParameters = _constructorInfoProvider.GetConstructorParameters(schema);
            var constructorValues = new object[constructorParameters.Length];

            for (int index = 0; index < constructorValues.Length; index++)
            {
                var propertyType = constructorParameters[index].ParameterType;
                // Only the parameter at parameterIndex is resolved with isNull false. For example,
                // with three parameters and parameterIndex 1, the flags passed are true, false,
                // true.
                var isNull = index != parameterIndex;
                var value = _constructorProvider.Resolve(propertyType, isNull);
                constructorValues[index] = value;
            }

            var parameterType = constructorParameters[parameterIndex].ParameterType;
            var instance = _instanceProvider.CreateInstance(schema, constructorValues);
            var propertyInfos = CreatePropertyInfos(schema, instance, parameterType, constructorValues[parameterIndex]);
            var moqExpression = CreateMoqExpression(schema, parameterIndex);

            // With relationship configs, the built instance and the chosen argument become bare
            // objects, and only the accessor is reported. Any matches found by CreatePropertyInfos
            // are dropped.
            if (moqExpression != null)
            {
                instance = new object();
                constructorValues[parameterIndex] = new object();
                propertyInfos = new List<PropertyInfo> { moqExpression };
            }

            var propertyInfoList = new List<PropertyInfo>(propertyInfos);
            return new InstanceCreationResult(instance, constructorValues, propertyInfoList);
        }

        private PropertyAccessor CreateMoqExpression(System.Type schema, int parameterIndex)
        {
            var constructor = _typeProvider.ResolveNode(schema);

            // The constructor parameter position is used directly as the index into the
            // relationship configs.
            if (constructor != null && constructor.RelationshipConfigs.Any())
            {
                var parameter = constructor.RelationshipConfigs[parameterIndex];
                return new PropertyAccessor(schema, parameter.ParameterType, parameter.Name);
            }

            return null;
        }

        private static IEnumerable<PropertyInfo> CreatePropertyInfos(System.Type schema, object instance, System.Type parameterType, object parameterValue)
        {
            var propertyInfos = new List<PropertyInfo>();

            // Without both a value and an instance nothing can be compared. The only match allowed
            // is an interface-typed parameter with exactly one property of that type declared on
            // schema itself. Inherited properties do not count, and zero or several such
            // properties give an empty result.
            if (parameterValue == null || instance == null)
            {
                if (parameterType.IsInterface && schema.GetProperties().Count(x => x.DeclaringType == schema && x.PropertyType == parameterType) == 1)
                {
                    var propertyInfo = schema.GetProperties().Single(x => x.DeclaringType == schema && x.PropertyType == parameterType);
                    propertyInfos.Add(propertyInfo);
                    return propertyInfos;
                }

                return new PropertyInfo[0];
            }

            foreach (var property in schema.GetProperties())
            {
                var propertyValue = property.GetValue(instance);
                // Value-type properties match by Equals, because GetValue boxes each value into a
                // separate object. Other properties match only when they hold the very same
                // reference, so every property holding that object is returned.
                var isPropertyType = property.PropertyType.IsValueType ? parameterValue.Equals(propertyValue) : parameterValue == propertyValue;

                if (isPropertyType)
                {
                    propertyInfos.Add(property);
                }
            }

            return propertyInfos;
        }
    }
}
