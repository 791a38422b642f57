/*
 * Holds two lists, implementation entries and names, each starting empty; getters return the
 * stored list itself, so callers' changes affect the workspace.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using App.OpenApi.Filters;

namespace Abstractions
{
	internal class Workspace
	{
		[SpecialName]
		public List<IImplementation> GetEntries()
		{
			return this.entries;
		}

		[SpecialName]
		public void SetEntries(List<IImplementation> value)
		{
			this.entries = value;
		}

		[SpecialName]
		public List<string> GetNames()
		{
			return this.names;
		}

		/// <summary>
		/// The string-list overload replaces names, not entries.
		/// </summary>
		[SpecialName]
		public void SetEntries(List<string> value)
		{
			this.names = value;
		}

		private List<IImplementation> entries = new List<IImplementation>();

		private List<string> names = new List<string>();
	}
}
