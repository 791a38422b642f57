/*
 * Flattens a type into MatrixItem nodes, each tagged with a nesting level and an index. The type
 * itself, its base type and its interfaces are recorded at level 0. Resolve then adds generic
 * arguments one level deeper, indexed by position. It adds the constraints of generic parameters
 * that the known-type rules do not recognize a further level down, using the argument's index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;

namespace App.Files
{
	internal class TypeNodeCollector : ITypeNodeCollector
	{
		private readonly IKnownTypeRules _knownTypeRules;
		public TypeNodeCollector(IKnownTypeRules knownTypeRules)
		{
			_knownTypeRules = knownTypeRules;
		}

		public IEnumerable<MatrixItem> CollectNodes(Type type)
		{
			var _results = new System.Collections.Generic.List<MatrixItem>();

			Resolve(type, 0, 0, _results);

			var index = type.IsGenericType ? type.GenericTypeArguments.Length + 1 : 1;
			if (type.BaseType != null)
			{
				// Indexes start past the root's generic argument count, and i is added after each
				// increment; e.g. a non-generic type with a base type and two interfaces gives
				// index 2 to the base, then 3 and 5 to the interfaces.
				Resolve(type.BaseType, 0, ++index, _results);
			}

			var interfaces = type.GetInterfaces();
			for (var i = 0; i < interfaces.Length; i++)
			{
				var interfaceType = interfaces[i];
				Resolve(interfaceType, 0, ++index + i, _results);
			}

			return _results;
		}

		private void Resolve(Type type, int level, int index, System.Collections.Generic.List<MatrixItem> resolved)
		{
			resolved.Add(new MatrixItem(type.Name, level, index, type));

			if (!type.IsGenericType) return;
			var types = type.GetGenericArguments();
			if (!types.Any()) return;

			level++;
			for (var i = 0; i < types.Length; i++)
			{
				var _argument = types[i];
				var arguments = _argument.IsGenericParameter
					? _argument.GetGenericParameterConstraints().ToList()
					: new System.Collections.Generic.List<Type>();

				Resolve(_argument, level, i, resolved);
				if (!arguments.Any())
				{
					continue;
				}

				var nextNestedVector = level + 1;
				for (var j = 0; j < arguments.Count; j++)
				{
					var argument = arguments[j];
					if (_knownTypeRules.IsKnownType(argument)) continue;
					Resolve(argument, nextNestedVector, i, resolved);
				}
			}
		}
	}
}
