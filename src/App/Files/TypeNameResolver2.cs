/*
 * Gives the display name of a mapped type, using the entry source's columns. The column whose
 * target type matches is located first. Its plain name is returned when every column in the same
 * file and path shares its extended file name; otherwise the extended file name is put in front.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Annotations;

using App.Extensions;

namespace App.Files
{
    internal class TypeNameResolver2
    : Annotations.ITypeNameResolver
    {
        private readonly IEntrySource entrySource;
        private readonly ITypeNameProvider typeNameProvider;

        public TypeNameResolver2( IEntrySource entrySource, ITypeNameProvider typeNameProvider )
        {
            this.entrySource = entrySource;
            this.typeNameProvider = typeNameProvider;
        }

        public string GetTypeName( Type type )
        {
            List<ProjectedType> entries = entrySource.GetColumns();
            // SingleOrDefault throws InvalidOperationException when more than one column matches,
            // and returns null when none does.
            ProjectedType? entry = System.Linq.Enumerable.SingleOrDefault(entries, candidate => TypeExtensions.IsEquivalentTo( candidate.TargetType, type ));
            if(entry == null)
            {
                // An unmapped type gets an empty name, not an exception.
                return string.Empty;
            }

            // The columns are read again here, and the matching entry is always part of its own
            // location group.
            List<ProjectedType> sameLocation = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(entrySource.GetColumns(), candidate => candidate.FileName.Equals( entry.FileName ) && candidate.Path.Equals( entry.Path )));
            string typeName = typeNameProvider.GetOverloadSuffix( type );
            // For example, two columns in one file and path with extended names A and B differ, so
            // the result for the A column is A followed by the type name.
            if(Enumerable.ToList(System.Linq.Enumerable.Where(sameLocation, candidate => candidate.ExtendedFileName == entry.ExtendedFileName)).Count == sameLocation.Count)
            {
                return typeName;
            }

            return entry.ExtendedFileName + typeName;
        }
    }
}
