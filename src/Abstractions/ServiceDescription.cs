/*
 * Holds a set of options: a root namespace, an output folder, an indent size, five on/off flags,
 * and lists of included and excluded names. Each option is a field behind a get/set pair with no
 * validation. Nothing rejects a negative indent, an empty folder, or a name that appears in both
 * the include and exclude lists, so callers own those rules.
 */
#nullable enable
namespace Abstractions
{
	internal class ServiceDescription
	{
		public string GetRootNamespace()
		{
			return rootNamespace;
		}
		public void SetRootNamespace(string value)
		{
			rootNamespace = value;
		}
		public string GetOutputFolder()
		{
			return outputFolder;
		}
		public void SetOutputFolder(string value)
		{
			outputFolder = value;
		}
		public int GetIndentSize()
		{
			return indentSize;
		}
		public void SetIndentSize(int value)
		{
			indentSize = value;
		}
		public bool GetEmitComments()
		{
			return emitComments;
		}
		public void SetEmitComments(bool value)
		{
			emitComments = value;
		}
		public bool GetSortMembers()
		{
			return sortMembers;
		}
		public void SetSortMembers(bool value)
		{
			sortMembers = value;
		}
		public string[] GetExcludedNames()
		{
			return excludedNames;
		}
		public void SetExcludedNames(string[] value)
		{
			excludedNames = value;
		}
		public bool GetUseStrictMode()
		{
			return useStrictMode;
		}
		public void SetUseStrictMode(bool value)
		{
			useStrictMode = value;
		}
		public string[] GetIncludedNames()
		{
			return includedNames;
		}
		public void SetIncludedNames(string[] value)
		{
			includedNames = value;
		}
		public bool GetExportDefault()
		{
			return exportDefault;
		}
		public void SetExportDefault(bool value)
		{
			exportDefault = value;
		}
		public bool GetEmitDeclarations()
		{
			return emitDeclarations;
		}
		public void SetEmitDeclarations(bool value)
		{
			emitDeclarations = value;
		}
		
		private string rootNamespace = "";
		
		private string outputFolder = "";
		
		/// <summary>
		/// Starts at zero. All five bool options also start false, so a fresh instance has every
		/// flag off.
		/// </summary>
		private int indentSize;
		
		private bool emitComments;
		
		private bool sortMembers;
		
		/// <summary>
		/// Starts as an empty array rather than null, so a fresh instance can be enumerated without
		/// a null check. The setter stores whatever array it is given.
		/// </summary>
		private string[] excludedNames = global::System.Array.Empty<string>();
		
		private bool useStrictMode;
		
		/// <summary>
		/// Empty by default, the same as the excluded list. No code here says how the two lists
		/// interact.
		/// </summary>
		private string[] includedNames = global::System.Array.Empty<string>();
		
		private bool exportDefault;
		
		private bool emitDeclarations;
	}
}
