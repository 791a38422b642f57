using System;

namespace EvteNia.TypeScript.Options.Fluent
{
    /// <summary>
    /// Provides options related to naming.
    /// </summary>
    public interface INamingBuilder
    {
        /// <summary>
        /// Gives you the ability to transform the name of TypeScript types generated, such as modifying
        /// the the prefix and/or suffix or application global transformation rules such as to camel or
        /// kabab case.
        /// </summary>
        /// <param name="transformer">A delegate that takes a <see cref="INamingContext"/> and returns
        /// string.</param>
        INamingBuilder Types(Func<INamingContext, string> transformer);

        /// <summary>
        /// Gives you the ability to transform the paths of generated TypeScript types generated, such as modifying
        /// the the prefix and/or suffix or application global transformation rules such as to camel or kabab case.
        /// </summary>
        /// <param name="transformer">A delegate that takes a <see cref="INamingContext"/> and returns
        /// string.</param>
        INamingBuilder Paths(Func<INamingContext, string> transformer);

        /// <summary>
        /// Gives you the ability to transform the file names of generated TypeScript types generated, such as
        /// modifying the the prefix and/or suffix or application global transformation rules such as to camel or
        /// kabab case.
        /// </summary>
        INamingBuilder FileNames(Func<INamingContext, string> transformer);
    }
}
