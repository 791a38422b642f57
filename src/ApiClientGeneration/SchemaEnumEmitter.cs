/*
 * Turns each enum-kind schema among the extracted types into an enum definition on the given
 * Definition, then records the result both in the context store's name map and on the schema's
 * node. Member keys come from GetSafeEnumKey, which maps operator strings to words and reduces
 * other text to identifier characters before the resolver makes it safe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Bootstrap;
using App.Codegen;
using App.Files;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration {
  /// <summary>
  /// Generates TypeScript enum definitions for enum schemas
  /// </summary>
  class SchemaEnumEmitter : IEnumEmitter {
    private IReferenceResolver2 _referenceResolver;
    private ContextStore _contextStore;

    public SchemaEnumEmitter(IReferenceResolver2 referenceResolver, ContextStore contextStore) {
      _referenceResolver = referenceResolver;
      _contextStore = contextStore;
    }

    public void EmitEnums(Definition definition, List<SchemaDefinition> extractedTypes, AngularOptions angularOptions = null) {
      if (definition == null) throw new ArgumentNullException(nameof(definition));
      if (extractedTypes == null) throw new ArgumentNullException(nameof(extractedTypes));

      // Only schemas of kind Enum are emitted; other kinds in the list are ignored.
      List<SchemaDefinition> enumSchemas = extractedTypes
        .Where(t => t.Kind == SchemaKind.Enum)
        .ToList();

      // Generate an enum definition for each enum schema
      foreach (SchemaDefinition extractedType in enumSchemas)
        EmitEnum(definition, extractedType, angularOptions);
    }

    private void EmitEnum(
        Definition definition,
        SchemaDefinition schema,
        AngularOptions angularOptions) {

      string enumName = _referenceResolver.GetTypeName(schema.Name);
      // For string or date-time ranges the options are reset before values are written.
      bool treatAsNullable = schema.GetRange() == SchemaValueType.String ||
                             schema.GetRange() == SchemaValueType.DateTime;

      void WriteEnumValues(ValueWriter writer, StringEnumOptions options) {
        if (schema.Tags == null) return;

        // Integer enums get positional keys Value0, Value1 and so on. The value is the parsed tag,
        // a truncated double ("3.7" gives 3), or the index when neither parses. No display names
        // are recorded for them.
        if (schema.GetRange() == SchemaValueType.Integer) {
          for (int itemNo = 0; itemNo < schema.Tags.Count; itemNo++) {
            string value = schema.Tags[itemNo];
            string valueName = GetSafeEnumKey(string.Format("Value{0}", itemNo));

            if (int.TryParse(value, out int intValue))
              writer.Order(valueName, intValue);
            else if (double.TryParse(value, out double doubleValue))
              writer.Order(valueName, (int)doubleValue);
            else
              writer.Order(valueName, itemNo);
          }

          return;
        }

        HashSet<string> valueNames = new HashSet<string>();

        for (int itemNo = 0; itemNo < schema.Tags.Count; itemNo++) {
          string value = schema.Tags[itemNo];
          string discName = GetSafeEnumKey(value);

          string originDiscName = discName;
          int suffixCount = 1;

          // Keys that collide after sanitising get a numeric suffix: tags "a-b" and "a b" both
          // give a_b, so the second becomes a_b_1.
          while (valueNames.Contains(discName)) {
            discName = string.Format("{0}_{1}", originDiscName, suffixCount);
            suffixCount++;
          }

          valueNames.Add(discName);
          // String enums are numbered by position, and Name maps each key back to its original tag
          // text.
          writer.Order(discName, itemNo);
          options.Name(discName, value);
        }
      }

      void WriteEnumBody(StringEnumOptions options) {
        if (treatAsNullable)
          options.Reset();

        ((BuilderHost<StringEnumOptions>)options).Configure((ValueWriter writer) => WriteEnumValues(writer, options));
      }

      void WriteEnumDefinition(Definition target) {
        ((GenericHost<Definition>)target).AddEnum(enumName, WriteEnumBody, out EnumDefinitionResult result);
        // Keyed by DisplayName, so two enum schemas sharing a display name leave only the later
        // result in the map.
        _contextStore.typeByName[schema.DisplayName] = result;
        _contextStore.GetOrAddNode(schema).SetResolver(result);
      }

      WriteEnumDefinition(definition);
    }

    private string GetSafeEnumKey(string value) {
      // Null or empty tags become Empty. Otherwise quotes are trimmed before the operator lookup,
      // so a tag written as "+" in quotes maps to Plus. The lookup matches whole values only, so
      // "a>b" becomes a_b.
      if (string.IsNullOrEmpty(value)) return "Empty";

      // Remove quote marks from enums like "+"
      value = value.Trim('"', '\'');

      // Handle common operators and symbols
      Dictionary<string, string> operatorMappings = new Dictionary<string, string> {
        { ">", "GreaterThan" },
        { "<", "LessThan" },
        { ">=", "GreaterThanOrEqual" },
        { "<=", "LessThanOrEqual" },
        { "==", "Equals" },
        { "!=", "NotEquals" },
        { "&&", "And" },
        { "||", "Or" },
        { "!", "Not" },
        { "+", "Plus" },
        { "-", "Minus" },
        { "*", "Multiply" },
        { "/", "Divide" },
        { "%", "Modulo" },
        { "&", "BitwiseAnd" },
        { "|", "BitwiseOr" },
        { "^", "BitwiseXor" },
        { "~", "BitwiseNot" },
        { "<<", "LeftShift" },
        { ">>", "RightShift" }
      };

      // Check if it's a known operator
      if (operatorMappings.ContainsKey(value))
        return operatorMappings[value];

      // Replace special characters with underscore
      string result = System.Text.RegularExpressions.Regex.Replace(value, @"[^a-zA-Z0-9_]", "_");

      // Handle cases where the result is empty or only underscores
      if (string.IsNullOrWhiteSpace(result) || result.All(c => c == '_'))
        return "Value";

      // A leading digit gets an underscore prefix, so "1st" becomes _1st; a tag that was only
      // quote marks has already returned Value above.
      if (char.IsDigit(result[0]))
        result = "_" + result;

      return _referenceResolver.GetSafeIdentifier(result);
    }
  }
}
