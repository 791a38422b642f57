/*
 * Pairs a placeholder name with a type taken from one of three sources: a runtime Type, an
 * ITypeReference or an ExtensionResult. Each constructor takes the placeholder and one source and
 * throws ArgumentNullException if either is null. The public setters can later add, replace or
 * clear any source, so more than one may end up set. Describe and HasAnyType read the sources
 * back.
 */
#nullable enable
namespace Abstractions
{
	internal class TypeBinding
	{
		public string PlaceholderName
		{
			get;
			set;
		} = "";
		public global::System.Type? GetSystemType()
		{
			return systemType;
		}
		public void SetSystemType(global::System.Type? value)
		{
			systemType = value;
		}
		public Builders.ITypeReference? GetInterfaceType()
		{
			return interfaceType;
		}
		public void SetInterfaceType(Builders.ITypeReference? value)
		{
			interfaceType = value;
		}
		public Builders.ExtensionResult? GetTemplateType()
		{
			return templateType;
		}
		public void SetTemplateType(Builders.ExtensionResult? value)
		{
			templateType = value;
		}
		
		private global::System.Type? systemType;
		
		private Builders.ITypeReference? interfaceType;
		
		private Builders.ExtensionResult? templateType;
		
		public TypeBinding(string? placeholder, global::System.Type? systemType)
		{
			// The throw expression runs before anything is assigned. The exception carries the
			// parameter name, here "placeholder".
			PlaceholderName = placeholder ?? throw new global::System.ArgumentNullException("placeholder");
			SetSystemType(systemType ?? throw new global::System.ArgumentNullException("systemType"));
		}
		
		public TypeBinding(string? placeholder, Builders.ITypeReference? iType)
		{
			PlaceholderName = placeholder ?? throw new global::System.ArgumentNullException("placeholder");
			SetInterfaceType(iType ?? throw new global::System.ArgumentNullException("iType"));
		}
		
		public TypeBinding(string? placeholder, Builders.ExtensionResult? templateType)
		{
			PlaceholderName = placeholder ?? throw new global::System.ArgumentNullException("placeholder");
			SetTemplateType(templateType ?? throw new global::System.ArgumentNullException("templateType"));
		}
		/// <summary>
		/// Checks the sources in a fixed order (template, then system type, then interface) and
		/// reports only the first one set. With both a Type and a template set, only the template
		/// appears. The template and interface use their own ToString, while the system type prints
		/// only its Name, so typeof(string) gives "SystemType: String".
		/// </summary>
		public string Describe()
		{
			if (GetTemplateType() != null)
			{
				return global::System.String.Format("TemplateType: {0}", GetTemplateType());
			}
			if (GetSystemType() != null)
			{
				return "SystemType: " + GetSystemType()!.Name;
			}
			if (GetInterfaceType() != null)
			{
				return global::System.String.Format("IType: {0}", GetInterfaceType());
			}
			// Reached only when setters have cleared every source after construction, because each
			// constructor sets one non-null source.
			return "No type specified";
		}
		/// <summary>
		/// True when any one of the three sources is set, whichever constructor was used.
		/// </summary>
		public bool HasAnyType()
		{
			return GetSystemType() != null || GetInterfaceType() != null || GetTemplateType() != null;
		}
	}
}
