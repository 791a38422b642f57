namespace Abstractions
{
	using App.OpenApi.Models;

	internal static class SchemaTypeHelpers
	{
		/// <summary>
		/// Matches names exactly and case-sensitively, unlike ToClrType and IsKnownTypeName, which
		/// lower-case first; "String" is false here.
		/// </summary>
		public static bool IsJsonPrimitiveName(string value)
		{
			switch (value)
			{
				case "string":
				case "number":
				case "integer":
				case "boolean":
				case "null":
				case "any":
				case "object":
				{
					return true;
				}
				default:
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Determines if a schema is a response schema based on its pointer and name.
		/// </summary>
		/// <param name="entry">The schema entry to check</param>
		/// <returns>True if the schema is a response schema; otherwise, false.</returns>
		public static bool IsResponseSchemaNode(SchemaDefinition entry)
		{
			// Check that pointer contains /responses/ and /content/ and /schema
			if (!entry.DisplayName.Contains("/responses/") ||
				!entry.DisplayName.Contains("/content/") ||
				!entry.DisplayName.Contains("/schema"))
			{
				// All three pointer fragments must be present before the name is checked at all.
				return false;
			}

			// Check names for responses pattern - typically 3 digits
			if (System.Text.RegularExpressions.Regex.IsMatch(entry.Name, @"Response\d{3}$"))
			{
				// The name must end in "Response" followed by exactly three digits, for example
				// "GetUserResponse200"; "Response2000" would also match since only the last three
				// digits are anchored.
				return true;
			}

			return false;
		}
		
		public static System.Type ToClrType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
				return typeof(object);

			// Comparison is case-insensitive; unrecognised names fall through to object rather
			// than failing.
			switch (typeName.ToLowerInvariant())
			{
				case "string":
					return typeof(string);
				case "number":
					return typeof(double);
				case "integer":
					// Integer maps to int; number maps to double so fractional values are kept.
					return typeof(int);
				case "boolean":
				case "bool":
					return typeof(bool);
				case "array":
					return typeof(System.Array);
				case "object":
					return typeof(object);
				case "any":
				case "unknown":
					return typeof(object);
				case "void":
					return typeof(void);
				case "null":
					return typeof(object);
				default:
					return typeof(object);
			}
		}

		public static System.Type ToClrTypeFromSchema(SchemaDefinition schema)
		{
			if (schema == null)
				return typeof(object);

			switch (schema.Kind)
			{
				case SchemaKind.Primitive:
					// A primitive without Primitive data falls out of the switch and ends as
					// object.
					if (schema.Primitive != null)
						return ToClrType(schema.Name);
					break;
				case SchemaKind.Array:
					return typeof(System.Array);
				case SchemaKind.Any:
					return typeof(object);
				case SchemaKind.Dictionary:
					return typeof(object);
			}

			return typeof(object);
		}
		
		/// <summary>
		/// Checks if a given string is a known primitive type name.
		/// </summary>
		/// <param name="typeName">String to check against the known primitive type names</param>
		/// <returns>True if the string represents a known primitive; otherwise, false</returns>
		public static bool IsKnownTypeName(string typeName)
		{
			// Broader than IsJsonPrimitiveName: also accepts bool, unknown, void and never, and
			// ignores case, but not "array".
			if (string.IsNullOrEmpty(typeName))
				return false;
				
			switch (typeName.ToLowerInvariant())
			{
				case "string":
				case "number":
				case "integer":
				case "boolean":
				case "bool":
				case "null":
				case "any":
				case "unknown":
				case "void":
				case "never":
				case "object":
					return true;
				default:
					return false;
			}
		}
	}
}
