using System;
using EvteNia.Http.Shared;
using EvteNia.Http.Shared.Options.Fluent;
using EvteNia.TypeScript.React.Shared.Options.Fluent;

namespace App.Codegen;

/// <summary>
/// Options implementation for the ReactGenerator
/// </summary>
internal class ReactOptionsBuilder : IReactOptionsBuilder, IHttpOptionsBuilder<IReactOptionsBuilder>
{
    /// <summary>
    /// Every With* call writes straight into this instance, so the caller's options change too.
    /// Repeated calls: the last value wins.
    /// </summary>
    private readonly ApiSettings options;

    /// <summary>
    /// Creates a new instance of the options builder
    /// </summary>
    /// <param name="options">The existing options to extend</param>
    public ReactOptionsBuilder(ApiSettings options)
    {
        this.options = options ?? throw new ArgumentNullException(nameof(options));
    }

    /// <summary>
    /// Sets the threshold for using an options object instead of individual parameters
    /// </summary>
    /// <param name="threshold">The threshold for using an options object instead of individual parameters</param>
    /// <returns>This options builder for method chaining</returns>
    public IReactOptionsBuilder WithOptionsObjectThreshold(int threshold)
    {
        // The threshold is stored in IndentSize with no range check. The hook generator overrides
        // the same field with 2 for some mutations.
        this.options.IndentSize(threshold);
        return this;
    }

    /// <summary>
    /// Enables JSDoc documentation using operation metadata for public APIs
    /// </summary>
    /// <returns>This options builder for method chaining</returns>
    public IReactOptionsBuilder WithDocumentation()
    {
        this.options.UseAuthentication(true);
        return this;
    }

    /// <summary>
    /// Enables base URL environment variable integration for React applications
    /// </summary>
    /// <param name="envVarName">Environment variable name. Defaults to "REACT_APP_API_BASE_URL".</param>
    /// <returns>This options builder for method chaining</returns>
    public IReactOptionsBuilder WithBaseUrlEnvVar(string envVarName = "REACT_APP_API_BASE_URL")
    {
        // Called without an argument, this stores the default name. Null is stored as given.
        this.options.EnvironmentVariableName = envVarName;
        return this;
    }

    /// <summary>
    /// Specifies a custom rule for generating API client method names
    /// </summary>
    /// <param name="methodNamesRule">The rule for method names</param>
    /// <returns>This options builder for method chaining</returns>
    public IReactOptionsBuilder WithMethodNames(Func<IMethodNameContext, string> methodNamesRule)
    {
        // Null is accepted and stored.
        this.options.MethodNameResolver = methodNamesRule;
        return this;
    }

    /// <summary>
    /// Enables TanStack Query hooks generation for React applications
    /// </summary>
    /// <returns>This options builder for method chaining</returns>
    public IReactOptionsBuilder WithTanStackQuery()
    {
        // Enabled controls both the react-query import and the hook block in ReactClientGenerator.
        this.options.Enabled = true;
        return this;
    }

    /// <summary>
    /// Enables response date transformation for React applications
    /// </summary>
    /// <returns>This options builder for method chaining</returns>
    public IReactOptionsBuilder WithResponseDateTransformation()
    {
        // GenerateComments controls whether DatePaths entries are examined when content type usage
        // is collected.
        this.options.GenerateComments(true);
        return this;
    }
}
