/*
 * Renders a type's name as a tree. Resolve builds a ModuleGroup for the type holding one
 * ModuleItem per generic argument, checking positions against the nodes collected for the type.
 * The declaration formatter then turns that tree into text. Names come from the known-type rules
 * for known types, after an ItemSink is unwrapped to its underlying type, and from the name source
 * otherwise. The root call passes generic as true, so the root always takes the registered name.
 */
using System;
using System.Linq;
using Annotations;
using App.Extensions;

namespace App.Files
{
	internal class TypeTreeBuilder : ITypeNameFormatter
	{
		private readonly ITypeNodeCollector _nodeCollector;
		private readonly ILogSink _nameSource;
		private readonly IDeclarationFormatter _declarationFormatter;
		private readonly IKnownTypeRules _knownTypeRules;

		public TypeTreeBuilder(ITypeNodeCollector nodeCollector, ILogSink nameSource, IDeclarationFormatter declarationFormatter, IKnownTypeRules knownTypeRules)
		{
			_nodeCollector = nodeCollector;
			_nameSource = nameSource;
			_declarationFormatter = declarationFormatter;
			_knownTypeRules = knownTypeRules;
		}

		public string RenderTypeName(Type type, int maxNesting)
		{
			var availableTypeInspection = _nodeCollector.CollectNodes(type);
			var collections = Resolve(type, 0, maxNesting, availableTypeInspection.ToList(), true);
			return _declarationFormatter.RenderGenericType(collections);
		}

		private ModuleGroup Resolve(Type type, int vector, int maxNesting, System.Collections.Generic.List<MatrixItem> genericTypes, bool generic = false)
		{
			var contained = (type is ItemSink sink) ? sink.UnderlyingType : type;

			var _results = new ModuleGroup();
			_results.Name = !generic && _knownTypeRules.IsKnownType(contained) ? _knownTypeRules.GetTypeName(contained) : _nameSource.ResolveRegisteredName(type);

			var results = _results;
			if (type.IsGenericType)
			{
				var types = type.GetGenericArguments();
				if (types.Any())
				{
					var nextVectorIndex = vector + 1;
					var nextNestedVector = nextVectorIndex + 1;
					for (var i = 0; i < types.Length; i++)
					{
						var genericArgumentType = types[i];

						var arguments = genericArgumentType.IsGenericParameter
							? genericArgumentType.GetGenericParameterConstraints().ToList()
							: new System.Collections.Generic.List<Type>();

						if (types.Length > 1)
						{
							arguments = arguments.Take(1).ToList();
						}

						// There are three cases. An argument without constraints is resolved at
						// the same vector. A constrained parameter that passes IsResolved becomes
						// an active item whose children are its resolved constraints. Any other
						// constrained parameter is resolved one vector deeper as an inactive item.
						ModuleItem newResult;
						if (!arguments.Any())
						{
							var args = Resolve(genericArgumentType, vector, maxNesting, genericTypes, false);
							newResult = new ModuleItem();
							newResult.Name = args.Name;
							newResult.IsActive = false;
							// The child group is attached only when it has items, so leaf
							// arguments stay childless.
							newResult.Children = args.HasItems ? new System.Collections.Generic.List<ModuleGroup> { args } : new System.Collections.Generic.List<ModuleGroup>();
						}
						else if (IsResolved(genericArgumentType, nextVectorIndex, i + maxNesting, genericTypes))
						{
							var genericCon = genericArgumentType is ItemSink argumentSink ? argumentSink.UnderlyingType : genericArgumentType;
							newResult = new ModuleItem();
							newResult.Name = _knownTypeRules.IsKnownType(genericCon) ? _knownTypeRules.GetTypeName(genericCon) : _nameSource.ResolveRegisteredName(genericArgumentType);
							newResult.IsActive = true;
							newResult.Children = new System.Collections.Generic.List<ModuleGroup>();
							foreach (var argument in arguments)
							{
								// i + maxNesting becomes the next call's maxNesting, so this
								// offset accumulates with each nested level.
								var args = Resolve(argument, nextNestedVector, i + maxNesting, genericTypes, false);
								newResult.Children.Add(args);
							}
						}
						else
						{
							var args = Resolve(genericArgumentType, nextNestedVector, i + maxNesting, genericTypes, false);
							newResult = new ModuleItem();
							newResult.Name = args.Name;
							newResult.IsActive = false;
							newResult.Children = args.HasItems ? new System.Collections.Generic.List<ModuleGroup> { args } : new System.Collections.Generic.List<ModuleGroup>();
						}

						results.Items.Add(newResult);
					}
				}
			}
			return results;
		}

		private static bool IsResolved(Type type, int vector, int index, System.Collections.Generic.List<MatrixItem> list)
		{
			// True when no generic-parameter node for this type sits at a lower level, or at the
			// same level with a smaller index; e.g. for vector 1 and index 2, a matching node at
			// level 0, or at level 1 with index 0 or 1, makes it false.
			return !list.Any(_ => _.ItemType.IsGenericParameter && _.ItemType == type && (_.Level < vector || (_.Level == vector && _.Index < index)));
		}
	}
}
