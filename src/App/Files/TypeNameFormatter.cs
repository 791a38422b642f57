/*
 * Builds a display name for an item set in one of two ways: by substituting placeholders in a
 * bundle's name, or by feeding formatted type names into the set's name as a composite format
 * string. Types are first mapped through the descriptor provider. Extension results are unwrapped
 * to their bundle, so placeholder substitution applies recursively. The result goes through the
 * formatter only when formatting is requested and not skipped.
 */
using System;
using System.Linq;
using Annotations;
using App.Extensions;
using Builders;

namespace App.Files
{
	internal class TypeNameFormatter : IMemberFormatter
	{
		private readonly ITypeDescriptorProvider _descriptorProvider;
		private readonly ITypeNameMapper _nameMapper;
		private readonly FormatterBase _formatter;
		public TypeNameFormatter(ITypeDescriptorProvider descriptorProvider, ITypeNameMapper nameMapper, FormatterBase formatter)
		{
			_descriptorProvider = descriptorProvider;
			_nameMapper = nameMapper;
			_formatter = formatter;
		}

		public string FormatSignature(ItemSetBase itemSet, bool applyFormatting, bool skipFormatting)
		{
			return FormatSignatureForOwner(itemSet, applyFormatting, skipFormatting, null);
		}

		public string FormatSignatureForOwner(ItemSetBase itemSet, bool applyFormatting, bool skipFormatting, Type ownerType)
		{
			string result;
			switch (itemSet)
			{
				case Bundle bundle when bundle.HasItems():
					result = FormatName(bundle, ownerType);
					break;

				default:
					object[] args;
					// Each type becomes the format argument at its own position, and null entries
					// yield an empty string so the {n} indices still line up; e.g. "Map<{0},{1}>"
					// with a null second type ends as "Map<x,>", where x is the first type's
					// formatted name.
					var nonGenerics = itemSet.GetTypes().Select(_ => _ == null ? null : ResolveType(_)).Select(_ => _ == null ? string.Empty : FormatName(_, ownerType)).ToArray();
					args = nonGenerics;

					result = itemSet.GetTypes().Any() ? string.Format(itemSet.GetName(), args) : itemSet.GetName();
					break;
			}

			if (skipFormatting) return result;
			if (!applyFormatting) return result;
			// This is reached only when applyFormatting is true and skipFormatting is false, so
			// the formatter always receives false here.
			return _formatter.Format(result, skipFormatting);
		}

		private Type ResolveType(Type type)
		{
			switch (type)
			{
				// Extension results pass through unchanged so that FormatName can still recognize
				// them and expand their bundle.
				case ExtensionResult _:
					return type;

				default:
					return _descriptorProvider.ResolveNode(type)?.Relationship ?? type;
			}
		}

		private string FormatName(Type type, Type ownerType)
		{
			switch (type)
			{
				case ExtensionResult sr:
					return FormatName(sr, ownerType);

				default:
					return _nameMapper.FormatType(type, ownerType);
			}
		}

		private string FormatName(ExtensionResult extension, Type ownerType)
		{
			var root = extension.GetBundle();
			return FormatName(root, ownerType);
		}

		private string FormatName(Bundle bundle, Type ownerType = null)
		{
			var fullyQualifiedName = bundle.GetName();
			// Longest placeholder names are replaced first, so with placeholders T and TKey, TKey
			// is substituted whole before T can rewrite its first letter. Replace swaps every
			// occurrence, and the callback fires only when the name was found.
			foreach (var meta in bundle.GetItems().OrderByDescending(_ => _.Name.Length))
			{
				string val;
				switch (meta)
				{
					case ValueRegistration gmeta:
						// The factory runs for every such item, even when its placeholder does not
						// occur in the name.
						val = gmeta.Factory.Invoke();
						if (fullyQualifiedName.IndexOf(meta.Name, StringComparison.Ordinal) >= 0)
						{
							fullyQualifiedName = fullyQualifiedName.Replace(meta.Name, val);
							meta.PostResolutionCallback?.Invoke(val);
						}
						break;

					case FileSet memeta:
						val = memeta.GetName();
						if (fullyQualifiedName.IndexOf(meta.Name, StringComparison.Ordinal) >= 0)
						{
							fullyQualifiedName = fullyQualifiedName.Replace(meta.Name, val);
							meta.PostResolutionCallback?.Invoke(val);
						}
						break;

					default:
						if (fullyQualifiedName.IndexOf(meta.Name, StringComparison.Ordinal) >= 0)
						{
							if (meta.Context != null)
							{
								val = FormatName(meta.Context, ownerType);
							}
							else if (meta.TargetType != null)
							{
								var element = _descriptorProvider.ResolveNode(meta.TargetType)?.Relationship ?? meta.TargetType;
								val = _nameMapper.FormatType(element, ownerType);
							}
							else
							{
								// With neither a context nor a target type, the placeholder stays
								// in the name and no callback fires.
								continue;
							}

							fullyQualifiedName = fullyQualifiedName.Replace(meta.Name, val);
							meta.PostResolutionCallback?.Invoke(val);
						}
						break;
				}
			}
			return fullyQualifiedName;
		}
	}
}
