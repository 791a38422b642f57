/*
 * Holds a list of projected types that callers can read and clear.
 */
using System.Collections.Generic;
using Annotations;

namespace App.Extensions
{
    internal interface IEntrySource
    {
        List<ProjectedType> GetColumns();

        void ClearColumns();
    }
}
