using App.Files;
using Builders;

namespace ApiClientGeneration {
  /// <summary>
  /// Post processor that only runs the context's completion callback
  /// </summary>
  class EmptyStateHook : IPostProcessor {
    /// <summary>
    /// Writes nothing; it only signals completion, and does nothing when no callback is set.
    /// </summary>
    public void Execute(CallbackContext context, ISchemaWriter writer) {
      context.InitializeCallback?.Invoke();
    }
  }
}
