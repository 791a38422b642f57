/*
 * Models a TypeScript union alias from a name and a definition string such as "'a' | 'b'". Create
 * stores the inputs and then runs ParseValues, which splits the definition into Values and sets
 * three flags that describe those values. Values and flags are refreshed only there, so a later
 * SetUnionDefinition leaves them unchanged. ToTypeScriptDeclaration and BuildDocComment render the
 * alias as text, and Validate returns problems as a list of messages instead of throwing.
 */
#nullable enable
namespace Abstractions
{
	internal class UnionTypeDefinition
	{
		public string GetUnionName()
		{
			return unionName;
		}
		public void SetUnionName(string value)
		{
			unionName = value;
		}
		public string GetUnionDefinition()
		{
			return unionDefinition;
		}
		public void SetUnionDefinition(string value)
		{
			unionDefinition = value;
		}
		public string? Description
		{
			get;
			set;
		}
		public string[] GetOperations()
		{
			return operations;
		}
		public void SetOperations(string[] value)
		{
			operations = value;
		}
		public string[] GetValues()
		{
			return values;
		}
		public void SetValues(string[] value)
		{
			values = value;
		}
		public bool GetHasQuotedValues()
		{
			return hasQuotedValues;
		}
		public void SetHasQuotedValues(bool value)
		{
			hasQuotedValues = value;
		}
		public bool GetHasNumericValues()
		{
			return hasNumericValues;
		}
		public void SetHasNumericValues(bool value)
		{
			hasNumericValues = value;
		}
		public bool GetHasIdentifierValues()
		{
			return hasIdentifierValues;
		}
		public void SetHasIdentifierValues(bool value)
		{
			hasIdentifierValues = value;
		}
		
		private string unionName = "";
		
		private string unionDefinition = "";
		
		private string[] operations = global::System.Array.Empty<string>();
		
		private string[] values = global::System.Array.Empty<string>();
		
		private bool hasQuotedValues;
		
		private bool hasNumericValues;
		
		private bool hasIdentifierValues;
		
		/// <summary>
		/// Passing null explicitly for the params array stores an empty array. The description may
		/// stay null. ParseValues must run after the definition is set, because it reads that
		/// definition.
		/// </summary>
		public static UnionTypeDefinition Create(string name, string definition, string? description = null, params string[] sourceOperations)
		{
			UnionTypeDefinition result = new UnionTypeDefinition();
			result.SetUnionName(name);
			result.SetUnionDefinition(definition);
			result.Description = description;
			result.SetOperations(sourceOperations ?? global::System.Array.Empty<string>());
			result.ParseValues();
			return result;
		}
		
		/// <summary>
		/// Name Color with definition "'red' | 'blue'" gives "export type Color = 'red' | 'blue';".
		/// The doc comment is placed in front, joined by a newline, only when includeComment is
		/// true and Description has text. A blank Description omits the comment, even though
		/// BuildDocComment has a fallback line for that case.
		/// </summary>
		public string ToTypeScriptDeclaration(bool includeComment = true)
		{
			string declaration = "export type " + GetUnionName() + " = " + GetUnionDefinition() + ";";
			if (includeComment && !global::System.String.IsNullOrWhiteSpace(Description))
			{
				return BuildDocComment() + "\n" + declaration;
			}
			return declaration;
		}
		
		public string BuildDocComment()
		{
			global::System.Collections.Generic.List<string> lines = new global::System.Collections.Generic.List<string>()
			{
				"/**"
			};
			if (!global::System.String.IsNullOrWhiteSpace(Description))
			{
				lines.Add(" * " + Description);
			}
			else
			{
				lines.Add(" * Union type for " + GetUnionName() + ".");
			}
			if (global::System.Linq.Enumerable.Any(GetOperations()))
			{
				lines.Add(" *");
				lines.Add(" * Used by operations: " + global::System.String.Join(", ", GetOperations()));
			}
			if (global::System.Linq.Enumerable.Any(GetValues()))
			{
				lines.Add(" *");
				lines.Add(" * Possible values: " + global::System.String.Join(", ", GetValues()));
			}
			lines.Add(" */");
			return global::System.String.Join("\n", lines);
		}
		
		/// <summary>
		/// Collects every problem instead of stopping at the first, and an empty list means valid.
		/// The union check needs " | " with the spaces. So "'a'|'b'" fails it, and a single value
		/// such as "'a'" also fails it while still passing the value-count check.
		/// </summary>
		public global::System.Collections.Generic.List<string> Validate()
		{
			global::System.Collections.Generic.List<string> errors = new global::System.Collections.Generic.List<string>();
			if (global::System.String.IsNullOrWhiteSpace(GetUnionName()))
			{
				errors.Add("Union type name cannot be empty");
			}
			else if (!IsValidIdentifier(GetUnionName()))
			{
				errors.Add("Union type name '" + GetUnionName() + "' is not a valid TypeScript identifier");
			}
			if (global::System.String.IsNullOrWhiteSpace(GetUnionDefinition()))
			{
				errors.Add("Union type definition cannot be empty");
			}
			else if (!GetUnionDefinition().Contains(" | "))
			{
				errors.Add("Union type definition '" + GetUnionDefinition() + "' does not contain union syntax");
			}
			if (!global::System.Linq.Enumerable.Any(GetValues()))
			{
				errors.Add("Union type must have at least one value");
			}
			return errors;
		}
		
		/// <summary>
		/// Splits only on " | " with its spaces, trims each piece and drops blank pieces. "'a' | 1
		/// | b" gives 'a', 1 and b. A null or blank definition returns early, which leaves Values
		/// empty and all three flags false.
		/// </summary>
		private void ParseValues()
		{
			if (global::System.String.IsNullOrWhiteSpace(GetUnionDefinition()))
			{
				return;
			}
			string[] parsed = global::System.Linq.Enumerable.ToArray(
				global::System.Linq.Enumerable.Where(
					global::System.Linq.Enumerable.Select(
						GetUnionDefinition().Split(new string[] { " | " }, global::System.StringSplitOptions.RemoveEmptyEntries),
						v => v.Trim()),
					v => !global::System.String.IsNullOrWhiteSpace(v)));
			SetValues(parsed);
			// A value counts as quoted only if it opens and closes with the same kind of quote.
			// "'a\"" therefore does not count.
			SetHasQuotedValues(global::System.Linq.Enumerable.Any(parsed, v => v.StartsWith("'") && v.EndsWith("'") || v.StartsWith("\"") && v.EndsWith("\"")));
			SetHasNumericValues(global::System.Linq.Enumerable.Any(parsed, v => IsNumeric(v)));
			// The lambda reads the two flags set just above, so it can be true only when the union
			// has no quoted and no numeric values. For "'a' | 1 | b" it stays false even though b
			// is an identifier. This line has to stay after the two setters.
			SetHasIdentifierValues(global::System.Linq.Enumerable.Any(parsed, v => !GetHasQuotedValues() && !GetHasNumericValues() && IsValidIdentifier(v)));
		}
		
		private bool IsValidIdentifier(string name)
		{
			if (global::System.String.IsNullOrWhiteSpace(name))
			{
				return false;
			}
			// The first character must be a letter, an underscore or a dollar sign. Char.IsLetter
			// accepts any Unicode letter, not only ASCII.
			if (!global::System.Char.IsLetter(name[0]) && name[0] != '_' && name[0] != '$')
			{
				return false;
			}
			// Checks every character, including the first, so digits are allowed only after the
			// first position. "a1" passes, while "1a" was already rejected above.
			return global::System.Linq.Enumerable.All(name, c => global::System.Char.IsLetterOrDigit(c) || c == '_' || c == '$');
		}
		
		private bool IsNumeric(string value)
		{
			double number;
			// Parses with the current culture and the default styles, which allow exponents and
			// group separators. "1e3" counts as numeric, and which separators are accepted depends
			// on the culture.
			return double.TryParse(value, out number);
		}
	}
}
