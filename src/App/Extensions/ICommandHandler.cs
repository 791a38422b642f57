using System.Collections.Generic;

namespace App.Extensions
{
    /// <summary>
    /// Receives the generated items of a run: written to disk, or kept as results.
    /// </summary>
    internal interface ICommandHandler
    {
        void WriteEntities(IEnumerable<ArtifactItem> entities);
    }
}
