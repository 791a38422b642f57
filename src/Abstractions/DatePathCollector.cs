namespace Abstractions
{
	using App.OpenApi.Models;

	internal class DatePathCollector
	{
		/// <summary>
		/// Collects the paths of all date-valued properties of a schema
		/// </summary>
		/// <param name="type">The schema to analyze</param>
		/// <param name="visitedTypes">Optional set to track already visited types and prevent infinite recursion</param>
		/// <returns>List of date property paths</returns>
		public System.Collections.Generic.List<string> CollectDatePaths(SchemaDefinition? type, System.Collections.Generic.HashSet<string>? visitedTypes = null)
		{
			// The list is returned even on early exits, so callers never get null.
			var dependencies = new System.Collections.Generic.List<string>();

			// Base case: if type is null, return empty list
			if (type == null)
				return dependencies;

			// Initialize visited types set if null (for recursive calls)
			visitedTypes ??= new System.Collections.Generic.HashSet<string>();

			// Get a unique identifier for this type
			string typeId = type.DisplayName ?? type.Name ?? System.Guid.NewGuid().ToString();

			// Already visited this type - avoid infinite recursion
			if (visitedTypes.Contains(typeId))
				return dependencies;

			// Mark current type as visited
			visitedTypes.Add(typeId);

			// If this is an array type with items
			if (type.Kind == SchemaKind.Array && type.GetArrayType() != null)
			{
				var itemType = type.GetArrayType().GetOptions();
				if (itemType != null)
				{
					// An array whose items are themselves arrays gets a "[]." prefix per nested
					// level returned from recursion.
					if (itemType.Kind == SchemaKind.Array)
					{
						// If the items are another array, prefix the paths with the array notation
						foreach (var dep in CollectDatePaths(itemType, visitedTypes))
						{
							dependencies.Add($"[].{dep}");
						}
					}
					else
					{
						var itemDeps = CollectDatePaths(itemType, visitedTypes);
						dependencies.AddRange(itemDeps);
					}
				}
				// Array schemas return here, so Object handling below never runs for them.
				visitedTypes.Remove(typeId);
				return dependencies;
			}

			// If this is an object with properties
			if (type.Kind == SchemaKind.Object)
			{
				if (type.GetObjectType()?.Properties != null)
				{
					foreach (System.Collections.Generic.KeyValuePair<string, PropertyDefinition> property in type.GetObjectType().Properties)
					{
						string propName = property.Key;
						PropertyDefinition propType = property.Value;

						if (propType != null)
						{
							// Date properties are added directly without [] notation
							if (IsDateType(propType))
							{
								// A property that is itself a date is emitted as its bare name,
								// for example "createdAt".
								dependencies.Add(propName);
							}
							// Handle array property types
							else if (propType.IsArray && propType.GetSecondary() != null)
							{
								// Handle possible multi-dimensional arrays by walking down the item types
								SchemaDefinition itemType = propType.GetSecondary();
								string arrayNotation = propName + "[]";

								// Check for nested arrays - handle [][] and deeper nesting
								while ((itemType.Kind == SchemaKind.Array || itemType.GetArrayType() != null) && itemType.GetArrayType()?.GetOptions() != null)
								{
									arrayNotation += "[]";
									itemType = itemType.GetArrayType().GetOptions();
								}

								// Get date paths from the base item type
								var itemDeps = CollectDatePaths(itemType, visitedTypes);
								foreach (var dep in itemDeps)
								{
									dependencies.Add($"{arrayNotation}.{dep}");
								}

								// If the innermost item type is a date
								if (IsDateSchema(itemType))
								{
									dependencies.Add(arrayNotation);
								}
							}
							// Handle complex object types
							else if (propType.GetPrimary() != null && propType.GetPrimary().Kind == SchemaKind.Object)
							{
								var propDeps = CollectDatePaths(propType.GetPrimary(), visitedTypes);
								foreach (var dep in propDeps)
								{
									dependencies.Add($"{propName}.{dep}");
								}
							}
						}
					}
				}
			}

			visitedTypes.Remove(typeId);
			return dependencies;
		}
		
		/// <summary>
		/// Checks if a property holds a date
		/// </summary>
		private bool IsDateType(PropertyDefinition type)
		{
			// Format is checked first, then the type name, then the referenced schema; any one
			// match counts.
			var format = type.Format?.ToLowerInvariant();
			if (format == "date" || format == "date-time" || format == "datetime")
				return true;
				
			// Also check the type name for Date
			var title = type.TypeName?.ToLowerInvariant();
			if (title == "date" || title == "datetime")
				return true;
				
			return type.GetPrimary() != null && IsDateSchema(type.GetPrimary());
		}

		/// <summary>
		/// Checks if a schema is a primitive with a date format
		/// </summary>
		private bool IsDateSchema(SchemaDefinition type)
		{
			if (type.Kind != SchemaKind.Primitive || type.Primitive == null)
				return false;
			
			var format = type.Primitive.GetFormat()?.ToLowerInvariant();
			return format == "date" || format == "date-time" || format == "datetime";
		}
	}
}
