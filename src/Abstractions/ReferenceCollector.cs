/*
 * Accumulates four sets of names and type descriptors as a walk over schemas reports them; each
 * Add method drops null or empty input, and the sets discard duplicates.
 */
using System.Collections.Generic;
using Builders;

namespace Abstractions {
  /// <summary>
  /// Collects property names, required names, discriminator names and referenced types
  /// </summary>
  class ReferenceCollector {
    public HashSet<string> PropertyNames { get; } = new HashSet<string>();

    public HashSet<string> RequiredNames { get; } = new HashSet<string>();

    public HashSet<string> DiscriminatorNames { get; } = new HashSet<string>();

    public HashSet<TypeDescriptor> ReferencedTypes { get; } = new HashSet<TypeDescriptor>();

    public void AddPropertyName(string name) {
      if (!string.IsNullOrEmpty(name))
        PropertyNames.Add(name);
    }

    public void AddRequiredName(string name) {
      if (!string.IsNullOrEmpty(name))
        RequiredNames.Add(name);
    }

    public void AddDiscriminatorName(string name) {
      if (!string.IsNullOrEmpty(name))
        DiscriminatorNames.Add(name);
    }

    public void AddTypeReference(TypeDescriptor type) {
      if (type != null)
        ReferencedTypes.Add(type);
    }

    /// <summary>
    /// True once any of the four sets holds at least one item, so a collector that was only passed
    /// null or empty values reports false.
    /// </summary>
    public bool HasReferences =>
      PropertyNames.Count > 0 ||
      RequiredNames.Count > 0 ||
      DiscriminatorNames.Count > 0 ||
      ReferencedTypes.Count > 0;
  }
}
