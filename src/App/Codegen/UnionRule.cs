/*
 * Prepares the target for oneOf or anyOf compositions. For a target already classified as Object,
 * it marks the target expanded and ensures a CompositionSchema exists. For a Union target, it
 * ensures a CompositionSchema exists. In both branches the member schemas are run through the
 * classifier's ResolveKind. Targets of other kinds get only the rule key, which still stops the
 * rule from applying again.
 */
using System.Linq;
using Microsoft.OpenApi.Models;
using App.Bootstrap;
using App.OpenApi.Models;
using SchemaContext = App.Bootstrap.SchemaContext;

namespace App.Codegen
{
    internal class UnionRule : ISchemaHandler
    {
        private readonly GenerationOptions _resourceMapper;
        private readonly ISchemaClassifier _typeConverter;

        public int Priority => 800;
        public UnionRule(
            GenerationOptions resourceMapper,
            ISchemaClassifier typeConverter
        )
        {
            _resourceMapper = resourceMapper;
            _typeConverter = typeConverter;
        }
        public bool CanApply(SchemaContext context)
        {
            // A null OneOf or AnyOf makes its comparison false, so either list alone qualifies.
            return (context.Schema.OneOf?.Count > 0 ||
                    context.Schema.AnyOf?.Count > 0)
                   && !context.AppliedRules.Contains("UnionConstraints");
        }

        public void Apply(SchemaContext context)
        {
            // Reads the kind stored on the target, such as the one BaseTypeRule sets; any kind
            // other than Object or Union takes neither branch.
            if (context.Target.GetKind() == SchemaKind.Object)
            {
                context.Target.SetIsExpanded(true);

                if (context.Target.GetComposition() == null)
                {
                    context.Target.SetComposition(new CompositionSchema());
                }

                // For object targets only the oneOf members are visited, and the anyOf members are
                // not.
                foreach (var oneOf in context.Schema.OneOf
                    ?? Enumerable.Empty<OpenApiSchema>())
                {
                    _typeConverter.ResolveKind(oneOf);
                }
            }
            else if (context.Target.GetKind() == SchemaKind.Union)
            {
                if (context.Target.GetComposition() == null)
                {
                    context.Target.SetComposition(new CompositionSchema());
                }

                foreach (var oneOf in context.Schema.OneOf
                         ?? Enumerable.Empty<OpenApiSchema>())
                {
                    _typeConverter.ResolveKind(oneOf);
                }

                foreach (var anyOf in context.Schema.AnyOf
                         ?? Enumerable.Empty<OpenApiSchema>())
                {
                    _typeConverter.ResolveKind(anyOf);
                }
            }

            // The key is recorded in every case, including when neither branch ran.
            context.AppliedRules.Add("UnionConstraints");
        }
    }
}
