using System;
using Annotations;
using EvteNia.Core.Options.Fluent;

namespace App.PropertyTracking
{
    /// <summary>
    /// Naming builder for configuration via fluent API.
    /// </summary>
    internal class NamingBuilder : INamingBuilder
    {
        private readonly ContextRegistration _configuration;

        public NamingBuilder(ContextRegistration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Custom transformation for defining new naming of type.
        /// </summary>
        /// <param name="transformer">Transformer with naming parameters and type input.</param>
        public INamingBuilder Types(Func<INamingContext, string> transformer)
        {
            // A null transformer is rejected here at registration. Transformers build up in the
            // order they are registered.
            if (transformer == null)
                throw new ArgumentNullException(nameof(transformer));

            _configuration.TypeNameTransformers.Add(transformer);
            return this;
        }

        /// <summary>
        /// Custom transformation for defining new naming of path.
        /// </summary>
        /// <param name="transformer">Transformer with naming parameters and type input.</param>
        public INamingBuilder Paths(Func<INamingContext, string> transformer)
        {
            // Same rule as Types: null is rejected and the list keeps call order.
            if (transformer == null)
                throw new ArgumentNullException(nameof(transformer));

            _configuration.PathTransformers.Add(transformer);
            return this;
        }

        /// <summary>
        /// Custom transformation for defining new naming of file name.
        /// </summary>
        /// <param name="transformer">Transformer with naming parameters and type input.</param>
        public INamingBuilder FileNames(Func<INamingContext, string> transformer)
        {
            // Same rule as Types: null is rejected and the list keeps call order.
            if (transformer == null)
                throw new ArgumentNullException(nameof(transformer));

            _configuration.FileNameTransformers.Add(transformer);
            return this;
        }
    }
}
