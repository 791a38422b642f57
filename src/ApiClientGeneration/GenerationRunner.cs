/*
 * Walks each named endpoint in the store and, when the same name also has a schema, attaches each
 * non-null shared type descriptor as a response filter before passing the endpoint and its schema
 * to the operation processor.
 */
#nullable enable
using Abstractions;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    /// <summary>
    /// Attaches the store's shared type descriptors to every endpoint that has a schema
    /// and passes the endpoint to the operation processor.
    /// </summary>
    class GenerationRunner : IGenerationRunner
    {
        ContextStore _resolver;
        IOperationProcessor _processor;

        public GenerationRunner(ContextStore resolver, IOperationProcessor processor)
        {
            _resolver = resolver;
            _processor = processor;
        }

        public void Run()
        {
            foreach (var component in _resolver.schemaTypes)
            {
                string componentName = component.Key;
                Endpoint source = component.Value;

                // Endpoints without a matching schema are skipped entirely, so they get neither
                // descriptors nor processing.
                if (_resolver.schemaByName.TryGetValue(componentName, out var schema))
                {
                    AttachDescriptor(_resolver.PrimaryType);
                    AttachDescriptor(_resolver.SecondaryType);
                    AttachDescriptor(_resolver.TertiaryType);
                    _processor.Process(source, schema);
                }

                // Declared inside the loop so it captures the current endpoint; the descriptor is
                // added through the endpoint's Configure callback, and null descriptors are
                // ignored.
                void AttachDescriptor(TypeDescriptor? descriptor)
                {
                    if (descriptor != null)
                    {
                        ((IParameterSource<Endpoint>)source).Configure(filter => ((IFilterSink<IResponseFilter>)filter).Add(descriptor));
                    }
                }
            }
        }
    }
}
