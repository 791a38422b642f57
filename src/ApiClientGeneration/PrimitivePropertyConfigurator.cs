/*
 * Writes one primitive-kind property into an ISchemaWriter and picks its type in order: the
 * runtime type from the injected lookup, else the schema's SourceName written as a type string,
 * else object. The property's GetIsVisible flag chooses between the plain and " | null" string
 * forms, and it is also passed to the nullable helper. IsPrimitiveProperty is a separate kind
 * check, because ConfigurePrimitiveProperty only requires that a primary schema exists.
 */
#nullable enable
namespace ApiClientGeneration
{
    using System;
    using App.Files;
    using App.OpenApi.Models;
    using Builders;

    internal class PrimitivePropertyConfigurator : PropertyConventionBase
    {
        /// <summary>
        /// A null result from this lookup makes ConfigurePrimitiveProperty fall back to the
        /// schema's SourceName or to object.
        /// </summary>
        private readonly Func<SchemaDefinition, Type> getPrimitiveType;
        private readonly INullablePropertyHelper nullablePropertyHelper;

        public PrimitivePropertyConfigurator(Func<SchemaDefinition, Type> getPrimitiveType, INullablePropertyHelper nullablePropertyHelper)
        {
            // Null dependencies fail here, at construction, rather than later when the first
            // property is written.
            this.getPrimitiveType = getPrimitiveType ?? throw new ArgumentNullException("getPrimitiveType");
            this.nullablePropertyHelper = nullablePropertyHelper ?? throw new ArgumentNullException("nullablePropertyHelper");
        }

        public bool IsPrimitiveProperty(PropertyDefinition property)
        {
            // A missing primary schema counts as not primitive here, whereas
            // ConfigurePrimitiveProperty throws for it.
            var isPrimitive = property.GetPrimary() != null && property.GetPrimary().GetKind() == SchemaKind.Primitive;

            return isPrimitive;
        }

        public void ConfigurePrimitiveProperty(ISchemaWriter writer, string propertyName, PropertyDefinition property)
        {
            var hasNoType = property.GetPrimary() == null;

            if (hasNoType)
            {
                throw new InvalidOperationException("Primitive property '" + propertyName + "' has no resolved type information.");
            }

            var schema = property.GetPrimary();
            var primitiveType = getPrimitiveType(schema);
            var hasPrimitiveType = primitiveType != null;

            if (hasPrimitiveType)
            {
                // The fourth argument carries the GetIsVisible flag, and the fifth is always false
                // on this path.
                nullablePropertyHelper.AddInstance(writer, propertyName, primitiveType, property.GetIsVisible(), false, default(Action<CommentBuilder>));
                return;
            }

            // With SourceName "Foo", a true flag writes the type "Foo | null" and a false flag
            // writes "Foo".
            var isNullable = property.GetIsVisible();

            if (isNullable)
            {
                var hasSourceName = !string.IsNullOrEmpty(schema.SourceName);

                if (hasSourceName)
                {
                    writer.AddMember(schema.SourceName + " | null", propertyName, default(bool?), false, default(Action<CommentBuilder>), default(Action<IPropertyMetadata>));
                    return;
                }

                // The fourth argument here is GetIsVisible(), which is true on this branch; every
                // other AddMember call passes false.
                writer.AddMember(typeof(object), propertyName, default(bool?), property.GetIsVisible(), default(Action<CommentBuilder>), default(Action<IPropertyMetadata>));
                return;
            }

            var hasName = !string.IsNullOrEmpty(schema.SourceName);

            if (hasName)
            {
                writer.AddMember(schema.SourceName, propertyName, default(bool?), false, default(Action<CommentBuilder>), default(Action<IPropertyMetadata>));
                return;
            }

            writer.AddMember(typeof(object), propertyName, default(bool?), false, default(Action<CommentBuilder>), default(Action<IPropertyMetadata>));
        }
    }
}
