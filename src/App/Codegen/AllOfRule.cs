/*
 * Turns an allOf composition into reference ids on the target's ObjectSchema. The first subschema
 * that has a reference puts its id in the footer, and each later one is appended to Notes. Inline
 * subschemas without a reference are passed over. The rule records its key, so it applies once per
 * context.
 */
using System.Collections.Generic;
using App.Bootstrap;
using App.OpenApi.Models;
using SchemaContext = App.Bootstrap.SchemaContext;

namespace App.Codegen
{
    internal class AllOfRule : ISchemaHandler
    {
        private readonly GenerationOptions _resourceMapper;
        private readonly SchemaHelper _schemaHelper;

        public int Priority => 850;
        public AllOfRule(
            GenerationOptions resourceMapper,
            SchemaHelper schemaHelper
        )
        {
            _resourceMapper = resourceMapper;
            _schemaHelper = schemaHelper;
        }
        public bool CanApply(SchemaContext context)
        {
            // Needs at least one allOf entry; a null AllOf makes the comparison false, so the rule
            // does not apply.
            return
                context.Schema.AllOf?.Count > 0
                && !context.AppliedRules.Contains("AllOfComposition");
        }

        public void Apply(SchemaContext context)
        {
            // The object schema is created only when none exists yet, so one made by an earlier
            // rule is reused rather than replaced.
            if (context.Target.GetObjectType() == null)
            {
                context.Target.SetObjectType(new ObjectSchema());
            }

            foreach (var subSchema in context.Schema.AllOf)
            {
                if (subSchema.Reference != null)
                {
                    var referenceId = subSchema.Reference.Id;

                    // Example: allOf [A, B, C], all by reference and starting with no footer,
                    // gives footer A and Notes [B, C].
                    if (context.Target.GetObjectType().GetFooter() == null)
                    {
                        context.Target.GetObjectType().SetFooter(referenceId);
                    }
                    else
                    {
                        var objectSchema = context.Target.GetObjectType();
                        if (objectSchema.Notes == null)
                        {
                            objectSchema.Notes = new List<string>();
                        }
                        context.Target.GetObjectType()
                            .Notes.Add(referenceId);
                    }
                }
            }
            context.AppliedRules.Add("AllOfComposition");
        }
    }
}
