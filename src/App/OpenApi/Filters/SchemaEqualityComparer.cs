using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.OpenApi.Models;

namespace App.OpenApi.Filters
{
    /// <summary>
    /// Two schemas are the same when they are one instance, or when both are references to the
    /// same component; so an inline use of a referenced schema maps to the type of the schema.
    /// </summary>
    internal class SchemaEqualityComparer : IEqualityComparer<OpenApiSchema>
    {
        public bool Equals(OpenApiSchema x, OpenApiSchema y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x?.Reference == null || y?.Reference == null)
                return false;
            return x.Reference.ReferenceV3 == y.Reference.ReferenceV3;
        }

        public int GetHashCode(OpenApiSchema obj)
        {
            return obj.Reference != null
                ? (obj.Reference.ReferenceV3 ?? "").GetHashCode()
                : RuntimeHelpers.GetHashCode(obj);
        }
    }
}
