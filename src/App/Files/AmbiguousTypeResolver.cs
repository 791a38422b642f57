/*
 * Finds project types that would end up with the same convention name and hands each clashing set
 * to the log sink as a group. The project's types are de-duplicated, the types listed by the alias
 * source are dropped, and the rest are grouped by the name the log sink gives them. When any name
 * is shared, the matching types are registered per name and the project context is cleared, which
 * the caller learns from a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Annotations;

using App.Extensions;

namespace App.Files
{
    internal class AmbiguousTypeResolver
    : IAmbiguityChecker
    {
        private readonly IProjectContext projectContext;
        private readonly ILogSink logSink;
        private readonly IAliasSource aliasSource;

        public AmbiguousTypeResolver( IProjectContext projectContext, ILogSink logSink, IAliasSource aliasSource )
        {
            this.projectContext = projectContext;
            this.logSink = logSink;
            this.aliasSource = aliasSource;
        }

        /// <summary>
        /// Returns true only when at least one name clash was found and registered; otherwise
        /// nothing is changed and false is returned.
        /// </summary>
        public bool ResolveAmbiguousNames( Type? targetType )
        {
            System.Collections.Generic.HashSet<string> aliases = new System.Collections.Generic.HashSet<string>( aliasSource.GetTypeNames() );
            List<Type> excludedTypes = aliasSource.GetTypes();

            // Candidates are the project types made distinct by TypeEqualityComparer, minus any
            // type equivalent to one of the alias source's types.
            var candidates = System.Linq.Enumerable.ToList(
                System.Linq.Enumerable.Where(
                    System.Linq.Enumerable.Distinct(projectContext.Types, new TypeEqualityComparer()),
                    type => !System.Linq.Enumerable.Any<Type>(excludedTypes, excluded => TypeExtensions.IsEquivalentTo( excluded, type ) )
                )
            );

            // A name is a duplicate when two or more candidates map to it; for example, two types
            // both named "Foo" by the log sink give the single duplicate "Foo".
            List<string> duplicateNames = Enumerable.ToList(Enumerable.Select(Enumerable.Where(Enumerable.GroupBy(Enumerable.Select(candidates, type => logSink.GetConventionName( type )), name => name),
                                                       grouping => Enumerable.Count(grouping) > 1),
                                                       grouping => grouping.Key));
            if(Enumerable.Any(duplicateNames))
            {
                foreach( string duplicateName in duplicateNames )
                {
                    // A non-null target type is left out of every group, so a group can end up
                    // with fewer types than the clash it came from.
                    List<Type> clashingTypes = Enumerable.ToList(Enumerable.Where(candidates,
                                                                                      candidate =>
                                                                                          (
                                                                                              targetType == null
                                                                                              || !TypeExtensions.IsEquivalentTo( candidate, targetType )
                                                                                          )
                                                                                          && logSink.GetConventionName( candidate ) == duplicateName));
                    logSink.RegisterGenericGroup( clashingTypes );
                }

                // Clearing happens once, after all groups are registered, and only on the clash
                // path.
                projectContext.Clear();
                return true;
            }

            return false;
        }
    }
}
