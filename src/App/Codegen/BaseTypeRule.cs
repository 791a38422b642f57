/*
 * Classifies the schema's kind through the classifier and stores it on the target. It then creates
 * the matching empty sub-structure: an ObjectSchema for objects, ArrayConstraints for arrays, and
 * a CompositionSchema for unions. It runs once per context.
 */
using App.Bootstrap;
using App.OpenApi.Models;
using SchemaContext = App.Bootstrap.SchemaContext;

namespace App.Codegen
{
    internal class BaseTypeRule : ISchemaHandler
    {
        private readonly ISchemaClassifier _typeConverter;
        public int Priority => 1000;
        public BaseTypeRule(
            ISchemaClassifier typeConverter
        )
        {
            _typeConverter = typeConverter;
        }
        public bool CanApply(SchemaContext context)
        {
            // Every context qualifies; the only limit is the rule's own key, which stops it from
            // running twice.
            return !context.AppliedRules.Contains("BaseType");
        }

        public void Apply(SchemaContext context)
        {
            // Set the base TypeScript type
            var schemaType = _typeConverter.ResolveKind(context.Schema);
            context.Target.SetKind(schemaType);

            // Other kinds, such as Primitive, get only the kind and no sub-structure.
            switch (schemaType)
            {
                case SchemaKind.Object:
                    context.Target.SetObjectType(new ObjectSchema());
                    break;
                case SchemaKind.Array:
                    context.Target.SetArrayType(new ArrayConstraints());
                    break;
                case SchemaKind.Union:
                    context.Target.SetComposition(new CompositionSchema());
                    break;
            }

            context.AppliedRules.Add("BaseType");
        }
    }
}
