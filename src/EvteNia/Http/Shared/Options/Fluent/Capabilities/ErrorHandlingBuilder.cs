/*
 * Collects status-code-to-behavior choices through chained calls and turns them into a Custom-mode
 * ErrorHandlingConfig. ReturnNullFor, ReturnErrorFor and ThrowFor all write into one shared
 * dictionary, so a code set twice keeps the behavior of the later call, and Build can be called at
 * any point to snapshot the current choices.
 */
using System.Collections.Generic;
using EvteNia.Http.Shared.Options.Fluent.Capabilities;
using App.Bootstrap;

namespace EvteNia.Http.Shared.Options.Fluent.Capabilities
{
    /// <summary>
    /// Implementation of IErrorHandlingBuilder for configuring error handling behaviors
    /// </summary>
    internal class ErrorHandlingBuilder : IErrorHandlingBuilder
    {
        private readonly Dictionary<int, ErrorBehavior> _behaviors;

        /// <summary>
        /// Creates a new error handling builder with no behaviors configured
        /// </summary>
        public ErrorHandlingBuilder()
        {
            _behaviors = new Dictionary<int, ErrorBehavior>();
        }

        /// <inheritdoc />
        public IErrorHandlingBuilder ReturnNullFor(params int[] statusCodes)
        {
            // An empty argument list changes nothing and still returns the builder for chaining.
            foreach (var statusCode in statusCodes)
            {
                _behaviors[statusCode] = ErrorBehavior.ReturnNull;
            }
            return this;
        }

        /// <inheritdoc />
        public IErrorHandlingBuilder ReturnErrorFor(params int[] statusCodes)
        {
            foreach (var statusCode in statusCodes)
            {
                _behaviors[statusCode] = ErrorBehavior.ReturnError;
            }
            return this;
        }

        /// <inheritdoc />
        public IErrorHandlingBuilder ThrowFor(params int[] statusCodes)
        {
            foreach (var statusCode in statusCodes)
            {
                _behaviors[statusCode] = ErrorBehavior.Throw;
            }
            return this;
        }

        /// <inheritdoc />
        public ErrorHandlingConfig Build()
        {
            return new ErrorHandlingConfig
            {
                Mode = ErrorMode.Custom,
                Behaviors = new Dictionary<int, ErrorBehavior>(_behaviors)
            };
        }
    }
}
