/*
 * Maps HTTP status codes to an ErrorBehavior according to the selected mode. GetBehaviors picks
 * the table from Mode: an empty map, a fixed default table, the caller-supplied Behaviors map, or
 * Throw for every code from 400 through 599. Any mode value not handled by the switch falls back
 * to the default table.
 */
using System.Collections.Generic;

namespace App.Bootstrap
{
    internal class ErrorHandlingConfig
    {
        public ErrorMode Mode { get; set; } = ErrorMode.Default;
        public Dictionary<int, ErrorBehavior> Behaviors { get; set; }

        /// <summary>
        /// Default and ThrowAll build a new dictionary on each call, so callers may change the
        /// result freely; Custom returns the Behaviors instance itself, so changes made through the
        /// result also show up in this config.
        /// </summary>
        public Dictionary<int, ErrorBehavior> GetBehaviors()
        {
            Dictionary<int, ErrorBehavior> behaviors;
            switch (Mode)
            {
                case ErrorMode.None:
                    behaviors = new Dictionary<int, ErrorBehavior>();
                    break;
                case ErrorMode.Default:
                    behaviors = CreateDefaultBehaviors();
                    break;
                case ErrorMode.Custom:
                    // A null Behaviors in Custom mode yields an empty map rather than null.
                    behaviors = Behaviors ?? new Dictionary<int, ErrorBehavior>();
                    break;
                case ErrorMode.ThrowAll:
                    behaviors = CreateThrowAllBehaviors();
                    break;
                default:
                    behaviors = CreateDefaultBehaviors();
                    break;
            }
            return behaviors;
        }

        private static Dictionary<int, ErrorBehavior> CreateDefaultBehaviors()
        {
            return new Dictionary<int, ErrorBehavior>
            {
                [400] = ErrorBehavior.ReturnError,
                [401] = ErrorBehavior.Throw,
                [403] = ErrorBehavior.ReturnNull,
                [404] = ErrorBehavior.ReturnNull,
                [409] = ErrorBehavior.ReturnError,
                [422] = ErrorBehavior.ReturnError,
                [500] = ErrorBehavior.Throw,
                [502] = ErrorBehavior.Throw,
                [503] = ErrorBehavior.Throw
            };
        }

        private static Dictionary<int, ErrorBehavior> CreateThrowAllBehaviors()
        {
            var behaviors = new Dictionary<int, ErrorBehavior>();
            // The upper bound is exclusive, giving 200 entries for codes 400 through 599.
            for (int statusCode = 400; statusCode < 600; statusCode++)
            {
                behaviors[statusCode] = ErrorBehavior.Throw;
            }
            return behaviors;
        }
    }
}
