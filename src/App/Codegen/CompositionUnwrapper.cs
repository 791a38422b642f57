/*
 * Lets a schema that has oneOf or anyOf members but is classified as an object reach the wrapped
 * IObjectTypeExtractor as a plain object. Both lists are detached only for the inner call and put
 * back in a finally block, so the caller's schema ends up unchanged even when the inner call
 * throws. Any other schema is forwarded untouched.
 */
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen;

internal class CompositionUnwrapper : IObjectTypeExtractor
{
    readonly ISchemaClassifier _typeKindDetermination;
    readonly IObjectTypeExtractor _inner;
    public CompositionUnwrapper(ISchemaClassifier typeKindDetermination, IObjectTypeExtractor inner)
    {
        _typeKindDetermination = typeKindDetermination;
        _inner = inner;
    }
    public void Process(string originalKey, Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        if ((schema.OneOf?.Count > 0) || (schema.AnyOf?.Count > 0))
        {
            if (_typeKindDetermination.ResolveKind(schema) == SchemaKind.Object)
            {
                var oneOf = schema.OneOf;
                var anyOf = schema.AnyOf;
                schema.OneOf = null;
                schema.AnyOf = null;
                try
                {
                    _inner.Process(originalKey, schema);
                }
                finally
                {
                    schema.OneOf = oneOf;
                    schema.AnyOf = anyOf;
                }
                return;
            }
        }
        _inner.Process(originalKey, schema);
    }
}
