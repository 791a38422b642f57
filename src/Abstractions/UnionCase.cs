/*
 * Describes one entry of ResponseModel.Parameters with an optional name, a type from an
 * ITypeReference, a runtime Type or an ExtensionResult, and flags for nullable and optional. Every
 * field starts null or false, and all members are unchecked get/set pairs. Nothing limits how many
 * type sources are set at once.
 */
#nullable enable
namespace Abstractions
{
	internal class UnionCase
	{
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
		public string? GetName()
		{
			return name;
		}
		public void SetName(string? value)
		{
			name = value;
		}
		public Builders.ExtensionResult? GetTemplateType()
		{
			return templateType;
		}
		public void SetTemplateType(Builders.ExtensionResult? value)
		{
			templateType = value;
		}
		public bool GetIsNullable()
		{
			return isNullable;
		}
		public void SetIsNullable(bool value)
		{
			isNullable = value;
		}
		public bool GetIsOptional()
		{
			return isOptional;
		}
		public void SetIsOptional(bool value)
		{
			isOptional = value;
		}
		
		private Builders.ITypeReference? interfaceType;
		
		private global::System.Type? systemType;
		
		private string? name;
		
		private Builders.ExtensionResult? templateType;
		
		private bool isNullable;
		
		private bool isOptional;
	}
}
