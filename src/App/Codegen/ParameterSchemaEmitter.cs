/*
 * Registers primitive schemas under a key in GenerationOptions, and ignores schemas the classifier
 * calls neither Primitive nor ConstrainedPrimitive. A schema that qualifies as well known is
 * registered as a plain Primitive with only a nullable facet. It qualifies when its key names a
 * built-in type matching its OpenAPI type, or when the key is a bare type name, and in both cases
 * it must have no format, bounds, length limits, pattern or default. Every other primitive is
 * registered as ConstrainedPrimitive and carries its constraints. Both paths pass the source
 * schema along with the definition.
 */
using Microsoft.OpenApi.Models;
using Microsoft.OpenApi.Any;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen
{
    internal class ParameterSchemaEmitter : IPrimitiveTypeExtractor
    {
        private readonly GenerationOptions _resourceMapper;
        private readonly ISchemaClassifier _typeConverter;
        public ParameterSchemaEmitter(
            GenerationOptions resourceMapper,
            ISchemaClassifier typeConverter
        )
        {
            _resourceMapper = resourceMapper;
            _typeConverter = typeConverter;
        }
        /// <summary>
        /// The key is the name the schema is registered under; the classifier decides first whether
        /// the schema qualifies at all.
        /// </summary>
        public void Emit(string key, OpenApiSchema schema)
        {
            var p = _typeConverter.ResolveKind(schema);
            if (p != SchemaKind.Primitive && p != SchemaKind.ConstrainedPrimitive)
            {
                return;
            }

            if (IsWellknownPrimitiveConstraint(key, schema))
            {
                RegisterWellKnownSchema(key, schema);
            }
            else
            {
                RegisterInlineTypeObjectSchema(key, schema);
            }
        }

        private bool IsWellknownPrimitiveConstraint(
            string key,
            OpenApiSchema schema
        )
        {
            // The key is converted with ToTypeName and then lower-cased. A null result stays null
            // and matches none of the names below.
            var explicitType = IdentifierNaming.ToTypeName(key)
                               ?.ToLowerInvariant();
            var oaType = schema.Type?.ToLowerInvariant();
            var hasMatchingWellknownType = false;

            // The allowed pairs by OpenAPI type are: string with string or timestamp; boolean with
            // boolean or boxedboolean; integer with integer, boxedinteger or long; number with
            // number, double or float. Any other type leaves the flag false.
            if (oaType == "string")
            {
                if (explicitType == "string" || explicitType == "timestamp")
                {
                    hasMatchingWellknownType = true;
                }
            }
            else if (oaType == "boolean")
            {
                if (explicitType == "boolean" || explicitType == "boxedboolean")
                {
                    hasMatchingWellknownType = true;
                }
            }
            else if (oaType == "integer")
            {
                if (explicitType == "integer" ||
                    explicitType == "boxedinteger" || explicitType == "long")
                {
                    hasMatchingWellknownType = true;
                }
            }
            else if (oaType == "number")
            {
                if (explicitType == "number" || explicitType == "double"
                    || explicitType == "float")
                {
                    hasMatchingWellknownType = true;
                }
            }

            if (hasMatchingWellknownType)
            {
                // A match counts only when the schema adds no constraint. Example: a key that
                // converts to long, with type integer and no limits, is well known, but adding
                // maximum 10 makes it constrained.
                if (string.IsNullOrEmpty(schema.Format)
                    && schema.Minimum == null
                    && schema.Maximum == null
                    && schema.MinLength == null
                    && schema.MaxLength == null
                    && string.IsNullOrEmpty(schema.Pattern)
                    && schema.Default == null
                )
                {
                    return true;
                }
            }

            // The raw key is also checked on its own, whatever the OpenAPI type. Example: key
            // string with type integer and no constraints still counts as well known.
            if (key == "string" || key == "integer" || key == "number"
                || key == "boolean")
            {
                if (string.IsNullOrEmpty(schema.Format)
                    && schema.Minimum == null
                    && schema.Maximum == null
                    && schema.MinLength == null
                    && schema.MaxLength == null
                    && string.IsNullOrEmpty(schema.Pattern)
                    && schema.Default == null
                )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a Primitive definition whose FormatFacet has a null name and value and only the
        /// nullable flag set. It is named by ToTypeName of the key, with the raw key as the display
        /// name.
        /// </summary>
        private void RegisterWellKnownSchema(string key, OpenApiSchema schema)
        {
            var w = new FormatFacet();
            w.SetName(null);
            w.SetValue(null);
            w.SetIsNegated(schema.Nullable);

            var c = new SchemaDefinition
            {
                SourceName = IdentifierNaming.ToTypeName(key),
                DisplayName = key,
            };
            c.SetKind(SchemaKind.Primitive);
            c.SetFormat(w);

            _resourceMapper.AddWithSource(key, c, schema);
        }

        /// <summary>
        /// Copies the schema's type, format, nullability, length and numeric limits, pattern,
        /// default and description into a PrimitiveSchema, and registers it as ConstrainedPrimitive
        /// with the same naming as the well-known path.
        /// </summary>
        private void RegisterInlineTypeObjectSchema(
            string key,
            OpenApiSchema schema
        )
        {
            var i = new PrimitiveSchema();
            i.SetName(schema.Type);
            i.SetCategory(schema.Format);
            i.SetIsNullable(schema.Nullable);
            i.SetIsEnabled(schema.MinLength);
            i.SetIsVisible(schema.MaxLength);
            i.SetPattern(schema.Pattern);
            i.SetIsEnabled(schema.Minimum);
            i.SetIsVisible(schema.Maximum);
            i.SetIsEnabled(schema.ExclusiveMinimum);
            i.SetIsVisible(schema.ExclusiveMaximum);
            // The default is unwrapped to a CLR value before it is stored.
            i.SetDefaultValue(GetAnyValueAsString(schema.Default));
            i.SetFormat(schema.Description);

            // Example: type integer with minimum 1 ends up here even under a built-in key, because
            // the bound fails the no-constraint check.
            var c = new SchemaDefinition
            {
                SourceName = IdentifierNaming.ToTypeName(key),
                DisplayName = key,
            };
            c.SetKind(SchemaKind.ConstrainedPrimitive);
            c.SetPrimitive(i);

            _resourceMapper.AddWithSource(key, c, schema);
        }

        /// <summary>
        /// Unwraps string, integer, long, double, float, boolean, date and date-time any-values to their CLR values. Any
        /// other kind, such as an array or object, falls back to ToString(). Null stays null.
        /// </summary>
        private object GetAnyValueAsString(IOpenApiAny value)
        {
            if (value == null)
                return null;
            if (value is OpenApiString)
            {
                return (value as OpenApiString).Value;
            }
            else if (value is OpenApiInteger)
            {
                return (value as OpenApiInteger).Value;
            }
            else if (value is OpenApiDouble)
            {
                return (value as OpenApiDouble).Value;
            }
            else if (value is OpenApiFloat)
            {
                return (value as OpenApiFloat).Value;
            }
            else if (value is OpenApiBoolean)
            {
                return (value as OpenApiBoolean).Value;
            }
            else if (value is OpenApiLong)
            {
                return (value as OpenApiLong).Value;
            }
            else if (value is OpenApiDate)
            {
                return (value as OpenApiDate).Value;
            }
            else if (value is OpenApiDateTime)
            {
                return (value as OpenApiDateTime).Value;
            }
            return value.ToString();
        }
    }
}
