/*
 * Builds a FilterResult from copies of the given properties and required names, then folds in the
 * properties and required names of the schema's selected allOf references. A reference is selected
 * when includeAll is set or its name appears in either of the two lists. References missing from
 * the store are skipped. Because the dictionary and set are copied, the caller's collections stay
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.OpenApi.Models;

namespace ApiClientGeneration;

/// <summary>
/// Merges the properties and required names of selected allOf references into a schema's own
/// </summary>
internal class ModelValidator : ParameterFilter
{
    private readonly ContextStore _contextStore;

    public ModelValidator(ContextStore contextStore)
    {
        _contextStore = contextStore;
    }

    public FilterResult MergeSchemas(
        SchemaDefinition schema,
        Dictionary<string, PropertyDefinition> properties,
        HashSet<string> requiredNames,
        bool includeAll,
        List<string> includedReferences,
        List<string> additionalReferences)
    {
        var result = new FilterResult
        {
            Properties = new Dictionary<string, PropertyDefinition>(properties),
            RequiredNames = new HashSet<string>(requiredNames)
        };

        // With nothing selected the copies come back as they are; both reference lists must be
        // non-null, since Any is called on them.
        if (includeAll || includedReferences.Any() || additionalReferences.Any())
        {
            if (schema.GetObjectType()?.AllOf != null)
            {
                foreach (string refId in schema.GetObjectType().AllOf)
                {
                    if (!includeAll && !includedReferences.Contains(refId) && !additionalReferences.Contains(refId))
                        continue;

                    if (!_contextStore.schemaByName.TryGetValue(refId, out var refSchema))
                        continue;

                    if (refSchema.GetObjectType()?.Properties != null)
                    {
                        foreach (var prop in refSchema.GetObjectType().Properties)
                        {
                            // Existing entries win, so the schema's own properties and earlier
                            // references take precedence. Example: an own 'id' plus references A
                            // and B that both define 'id' keeps the own definition.
                            if (!result.Properties.ContainsKey(prop.Key))
                            {
                                result.Properties[prop.Key] = prop.Value;
                            }
                        }
                    }

                    if (refSchema.GetObjectType()?.Required != null)
                    {
                        foreach (string requiredName in refSchema.GetObjectType().Required)
                        {
                            // Required names form a union; duplicates collapse in the set.
                            result.RequiredNames.Add(requiredName);
                        }
                    }
                }
            }
        }

        return result;
    }
}
