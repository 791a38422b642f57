/*
 * Finds families of object schemas that each name one and the same base schema and add exactly one
 * shared property of their own, and describes each family as a group keyed by that property.
 * GroupOperations buckets candidate schemas by the single entry in their ColumnOrder. It then
 * hands every bucket of three or more, whose base name is itself a key in the input, to
 * CreateGroup, which returns null when the family does not fit. FindGroup later looks a schema up
 * among the groups produced.
 */
using System.Collections.Generic;
using System.Linq;
using App.OpenApi.Models;

namespace Abstractions {
  /// <summary>
  /// Groups object schemas that share a base type and differ by a single discriminator property
  /// </summary>
  class OperationGrouper {
    /// <summary>
    /// Analyzes schemas to find groups of derived types
    /// </summary>
    /// <param name="schemas">Dictionary of schema name to schema definition</param>
    /// <returns>List of discovered groups</returns>
    public List<OperationGroup> GroupOperations(
        Dictionary<string, SchemaDefinition> schemas) {

      List<OperationGroup> groups = new List<OperationGroup>();

      // Collect derived types by the name of their single base type
      Dictionary<string, List<SchemaDefinition>> discriminatorGroups = new Dictionary<string, List<SchemaDefinition>>();

      // Skipped here are non-object schemas and ones without an object type, schemas whose display
      // name contains "/paths/", polymorphic facets, and any whose ColumnOrder is null or has
      // other than one entry, since that single entry is read as the base name.
      foreach (KeyValuePair<string, SchemaDefinition> schema in schemas) {
        SchemaDefinition s = schema.Value;
        if (s.Kind != SchemaKind.Object || s.GetObjectType() == null) continue;
        if (s.DisplayName != null && s.DisplayName.Contains("/paths/")) continue;
        if (s.GetFacetKind() == FacetKind.Polymorphic) continue;
        if (s.GetObjectType().ColumnOrder?.Count != 1) continue;

        string baseTypeName = s.GetObjectType().ColumnOrder[0];
        if (!discriminatorGroups.ContainsKey(baseTypeName)) {
          discriminatorGroups[baseTypeName] = new List<SchemaDefinition>();
        }

        discriminatorGroups[baseTypeName].Add(s);
      }

      foreach (KeyValuePair<string, List<SchemaDefinition>> group in discriminatorGroups) {
        string baseTypeName = group.Key;
        List<SchemaDefinition> implementingTypes = group.Value;

        // Needs at least three implementations and a base found by name among the input schemas,
        // so two derived types never form a group.
        if (implementingTypes.Count >= 3 && schemas.TryGetValue(baseTypeName, out SchemaDefinition baseTypeSchema)) {
          OperationGroup operationGroup = CreateGroup(baseTypeSchema, implementingTypes);
          if (operationGroup != null) groups.Add(operationGroup);
        }
      }

      return groups;
    }

    private OperationGroup CreateGroup(SchemaDefinition baseType, List<SchemaDefinition> implementingTypes) {
      // A base that itself lists a first ColumnOrder entry is treated as derived, so no group is
      // built on it.
      if (baseType.GetObjectType()?.ColumnOrder?.FirstOrDefault() != null) return null; // This is not a base type

      HashSet<string> baseProperties = baseType.GetObjectType()?.ColumnFormats != null
          ? new HashSet<string>(baseType.GetObjectType().ColumnFormats.Keys) : new HashSet<string>();

      // Hidden columns of the base that it does not declare in ColumnFormats become candidates,
      // which the loop below keeps as own properties of each implementation.
      HashSet<string> discriminatorCandidates = new HashSet<string>();

      if (baseType.GetObjectType()?.HiddenColumns != null) {
        foreach (string b in baseType.GetObjectType().HiddenColumns) {
          if (!baseProperties.Contains(b)) {
            discriminatorCandidates.Add(b);
          }
        }
      }

      Dictionary<SchemaDefinition, HashSet<string>> implProperties = new Dictionary<SchemaDefinition, HashSet<string>>();

      // Implementations without ColumnFormats get no entry here and are also passed over when
      // entries are built.
      foreach (SchemaDefinition impl in implementingTypes) {
        if (impl.GetObjectType()?.ColumnFormats == null) continue;

        HashSet<string> implOwnProps = new HashSet<string>();

        foreach (string prop in impl.GetObjectType().ColumnFormats.Keys) {
          if (!baseProperties.Contains(prop) || discriminatorCandidates.Contains(prop)) {
            implOwnProps.Add(prop);
          }
        }

        implProperties[impl] = implOwnProps;
      }

      // Every implementation must add exactly the same single property
      string discriminatorProperty = null;
      // Example: a base with {id} and implementations each with {id, kind} give own sets {kind},
      // so kind becomes the discriminator. If one adds {kind, name}, or another adds {type}
      // instead, the group is rejected. When no implementation has ColumnFormats the property
      // stays null and null is returned.
      bool allImplementationsHaveSameDiscriminator = true;

      foreach (KeyValuePair<SchemaDefinition, HashSet<string>> implProp in implProperties) {
        HashSet<string> discriminators = implProp.Value;

        if (discriminators.Count != 1) { // Should only have one discriminator property
          allImplementationsHaveSameDiscriminator = false;
          break;
        }

        string discriminator = discriminators.First();
        if (discriminatorProperty == null) {
          discriminatorProperty = discriminator;
        } else if (discriminatorProperty != discriminator) {
          allImplementationsHaveSameDiscriminator = false;
          break;
        }
      }

      if (!allImplementationsHaveSameDiscriminator || discriminatorProperty == null) return null;

      bool allDiscriminatorsValid = true;

      List<GroupEntry> entries = new List<GroupEntry>();

      foreach (SchemaDefinition impl in implementingTypes) {
        if (impl.GetObjectType()?.ColumnFormats == null) continue;

        // Each entry's discriminator property must carry a Discriminator value and a reference
        // key, else the whole group is dropped, not just that entry.
        if (impl.GetObjectType().ColumnFormats.TryGetValue(discriminatorProperty, out PropertyDefinition discriminator)) {
          if (discriminator.Discriminator == null) {
            allDiscriminatorsValid = false;
            break;
          }

          // The key prefers the display name of the property's primary schema and falls back to
          // its TypeName.
          string referenceKey = discriminator.GetPrimary()?.DisplayName ?? discriminator.TypeName;
          if (string.IsNullOrEmpty(referenceKey)) {
            allDiscriminatorsValid = false;
            break;
          }

          entries.Add(new GroupEntry {
            SchemaName = impl.Name,
            ReferenceKey = referenceKey,
            Schema = impl
          });
        }
      }

      if (!allDiscriminatorsValid) return null;

      return new OperationGroup {
        SchemaName = baseType.Name,
        Entries = entries,
        DiscriminatorName = discriminatorProperty,
        IsValid = true
      };
    }

    /// <summary>
    /// Finds the group in which the given schema is the base type or one of the entries
    /// </summary>
    /// <param name="target">The schema to look for</param>
    /// <param name="groups">List of discovered groups</param>
    /// <returns>The matching group or null</returns>
    public OperationGroup FindGroup(SchemaDefinition target, List<OperationGroup> groups) {
      // Returns the first group in list order whose base name or any entry name equals the
      // target's Name.
      foreach (OperationGroup group in groups) {
        if (target.Name == group.SchemaName ||
            group.Entries.Any(entry => entry.SchemaName == target.Name))
          return group;
      }

      return null;
    }

    internal class OperationGroup {
      public string SchemaName { get; set; }

      public List<GroupEntry> Entries { get; set; } = new List<GroupEntry>();

      public string DiscriminatorName { get; set; }

      public bool IsValid { get; set; }
    }

    internal class GroupEntry {
      public string SchemaName { get; set; }

      public string ReferenceKey { get; set; }

      public SchemaDefinition Schema { get; set; }
    }
  }
}
