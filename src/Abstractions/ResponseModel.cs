/*
 * Describes one type through a name, three alternative type sources (an ExtensionResult, an
 * ITypeReference or a runtime Type) and flags for visibility, optionality, params, by-ref and
 * nullable reference. TypeArguments holds further ResponseModel instances, so models can nest to
 * any depth. Parameters holds UnionCase entries. Every member is a plain accessor with no checks,
 * so the code that fills a model decides which sources and flags are consistent.
 */
#nullable enable
namespace Abstractions
{
	internal class ResponseModel
	{
		/// <summary>
		/// Starts as "void" rather than empty until a caller sets it.
		/// </summary>
		public string TypeName
		{
			get;
			set;
		} = "void";
		public Builders.ExtensionResult? GetTemplateType()
		{
			return templateType;
		}
		public void SetTemplateType(Builders.ExtensionResult? value)
		{
			templateType = value;
		}
		public Builders.ITypeReference? GetInterfaceType()
		{
			return interfaceType;
		}
		public void SetInterfaceType(Builders.ITypeReference? value)
		{
			interfaceType = value;
		}
		public global::System.Type? GetSystemType()
		{
			return systemType;
		}
		public void SetSystemType(global::System.Type? value)
		{
			systemType = value;
		}
		public global::System.Collections.Generic.List<UnionCase>? Parameters
		{
			get
			{
				return parameters;
			}
			set
			{
				parameters = value;
			}
		}
		public bool GetIsVisible()
		{
			return isVisible;
		}
		public void SetIsVisible(bool value)
		{
			isVisible = value;
		}
		public bool GetIsOptional()
		{
			return isOptional;
		}
		public void SetIsOptional(bool value)
		{
			isOptional = value;
		}
		public bool GetIsParams()
		{
			return isParams;
		}
		public void SetIsParams(bool value)
		{
			isParams = value;
		}
		/// <summary>
		/// Kept as text, not as a typed value, and null when no default was given.
		/// </summary>
		public string? GetDefaultValue()
		{
			return defaultValue;
		}
		public void SetDefaultValue(string? value)
		{
			defaultValue = value;
		}
		public int[]? GetDimensions()
		{
			return dimensions;
		}
		/// <summary>
		/// Stores the array reference as given, with no check on its length or values.
		/// </summary>
		public void SetDimensions(int[]? value)
		{
			dimensions = value;
		}
		public string? GetNamespaceName()
		{
			return namespaceName;
		}
		public void SetNamespaceName(string? value)
		{
			namespaceName = value;
		}
		public ResponseModel[]? TypeArguments
		{
			get
			{
				return typeArguments;
			}
			set
			{
				typeArguments = value;
			}
		}
		public bool GetIsNullableRef()
		{
			return isNullableRef;
		}
		public void SetIsNullableRef(bool value)
		{
			isNullableRef = value;
		}
		public bool GetIsByRef()
		{
			return isByRef;
		}
		public void SetIsByRef(bool value)
		{
			isByRef = value;
		}
		
		/// <summary>
		/// This is the only flag that starts true. isOptional, isParams, isNullableRef and isByRef
		/// all start false.
		/// </summary>
		private bool isVisible = true;
		
		private bool isOptional;
		
		private bool isParams;
		
		private string? defaultValue;
		
		private int[]? dimensions;
		
		private string? namespaceName;
		
		/// <summary>
		/// Null and an empty array are distinct states, so code that reads the arguments has to
		/// handle both.
		/// </summary>
		private ResponseModel[]? typeArguments;
		
		private bool isNullableRef;
		
		private bool isByRef;
		
		private Builders.ExtensionResult? templateType;
		
		private Builders.ITypeReference? interfaceType;
		
		private global::System.Type? systemType;
		
		private global::System.Collections.Generic.List<UnionCase>? parameters;
	}
}
