using System;

namespace EvteNia.TypeScript.Http.Shared.Options.Fluent
{
    /// <summary>
    /// Provides options that are applicable for all HTTP client generators, such as Angular and the Fetch client.
    /// </summary>
    public interface IHttpOptionsBuilder<out TSelf>
        where TSelf : IHttpOptionsBuilder<TSelf>
    {
        /// <summary>
        /// Allows specifying a rule that takes an <see cref="IMethodNameContext"/> that determines the name of 
        /// a given method.
        /// </summary>
        /// <param name="methodNamesRule">The rule to use.</param>
        /// <example>
        /// <code>options.Http.WithMethodNames(context => context.ServiceClass.Name.ToMethodCase());</code>
        /// </example>
        TSelf WithMethodNames(Func<IMethodNameContext, string> methodNamesRule);

        /// <summary>
        /// Instructs the generator to produce documentation based on the documentation in the OpenAPI scheme.
        /// </summary>
        TSelf WithDocumentation();

        /// <summary>
        /// Determines the threshold for when a constructor parameter should be treated as an options object instead 
        /// of positional parameters.
        /// </summary>
        TSelf WithOptionsObjectThreshold(int threshold);
    }
}
