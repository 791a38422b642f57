/*
 * Defines small data carriers for the Annotations and App.Files namespaces: a mutable tree where
 * groups hold items and items hold child groups, several immutable record-style types with value
 * equality, printing, cloning and deconstruction, and a pair of assembly loaders. The four
 * record-style classes follow one pattern: readonly backing fields set by a constructor or init
 * accessors, equality that compares an overridable type marker plus every field, and a hash built
 * from the same values in the same order. CompositeAssemblyLoader wraps another loader and picks
 * between its two load methods based on the registration it was given. DefaultAssemblyLoader
 * supplies those two methods by calling Assembly directly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Annotations;
using App.Extensions;

namespace Annotations
{
	/// <summary>
	/// Node of an alternating tree where a group owns a list of items and each ModuleItem can own
	/// further groups, so nesting depth has no fixed limit.
	/// </summary>
	internal class ModuleGroup
	{

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		/// <summary>
		/// The setter replaces the list reference outright, and HasItems reads Count from it
		/// directly, so keep it non-null.
		/// </summary>
		public List<ModuleItem> Items
		{
			get
			{
				return this.items;
			}
			set
			{
				this.items = value;
			}
		}

		public bool HasItems
		{
			get
			{
				return this.Items.Count > 0;
			}
		}

		private string name;

		/// <summary>
		/// Starts as an empty list so that HasItems is false, not an exception, on a freshly
		/// created group.
		/// </summary>
		private List<ModuleItem> items = new List<ModuleItem>();
	}
}

namespace Annotations
{
	/// <summary>
	/// Tree node beneath a ModuleGroup; IsActive is a plain flag with no logic attached here, and
	/// Children links down into further groups.
	/// </summary>
	internal class ModuleItem
	{

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public bool IsActive
		{
			get
			{
				return this.isActive;
			}
			set
			{
				this.isActive = value;
			}
		}

		public List<ModuleGroup> Children
		{
			get
			{
				return this.children;
			}
			set
			{
				this.children = value;
			}
		}

		public bool HasChildren
		{
			get
			{
				return this.Children.Count > 0;
			}
		}

		private string name;

		private bool isActive;

		/// <summary>
		/// Initialized empty so HasChildren is false for a leaf; replacing it with null through
		/// Children would make HasChildren throw.
		/// </summary>
		private List<ModuleGroup> children = new List<ModuleGroup>();
	}
}

namespace Annotations
{
	/// <summary>
	/// Immutable result holding an instance, an argument array and the matched properties. Equality
	/// is by value over these three fields, but the array and the list are compared by reference,
	/// so two results built from separate arrays with identical contents are not equal.
	/// </summary>
	internal class InstanceCreationResult
	: IEquatable<InstanceCreationResult>
	{

		/// <summary>
		/// Stores the references as given, so neither the array nor the list is copied, and null is
		/// accepted for each.
		/// </summary>
		public InstanceCreationResult(object instanceValue, object[] arguments, List<PropertyInfo> matchedProperties)
		{
			this.instanceValue = instanceValue;
			this.arguments = arguments;
			this.matchedProperties = matchedProperties;
		}

		/// <summary>
		/// Type marker mixed into both Equals and GetHashCode, so a subclass overriding it is never
		/// equal to a base instance even when every field matches.
		/// </summary>
		protected virtual Type ResultType
		{
			get
			{
				return typeof(InstanceCreationResult);
			}
		}

		public object InstanceValue
		{
			get
			{
				return this.instanceValue;
			}
			// An init accessor allows assignment only during construction or in an object
			// initializer, which matches the readonly backing field.
			init
			{
				this.instanceValue = value;
			}
		}

		public object[] Arguments
		{
			get
			{
				return this.arguments;
			}
			init
			{
				this.arguments = value;
			}
		}

		public List<PropertyInfo> MatchedProperties
		{
			get
			{
				return this.matchedProperties;
			}
			init
			{
				this.matchedProperties = value;
			}
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			// The printed label is this literal rather than the class name, so output reads
			// InstanceStateCreatorResult { ... }.
			builder.Append(@"InstanceStateCreatorResult");
			builder.Append(@" { ");
			if (this.AppendMembers(builder))
			{
				builder.Append(' ');
			}
			builder.Append('}');
			return builder.ToString();
		}

		protected virtual bool AppendMembers(StringBuilder builder)
		{
			// Throws InsufficientExecutionStackException instead of overflowing the stack if
			// printing recurses deeply, for example when a member's ToString prints another
			// result.
			RuntimeHelpers.EnsureSufficientExecutionStack();
			builder.Append(@"InstanceValue = ");
			builder.Append(this.InstanceValue);
			builder.Append(@", Arguments = ");
			// Append(object) calls ToString on the array, so this prints the type name
			// System.Object[] rather than the elements; the list likewise prints its generic type
			// name.
			builder.Append(this.Arguments);
			builder.Append(@", MatchedProperties = ");
			builder.Append(this.MatchedProperties);
			return true;
		}

		public static bool operator != (InstanceCreationResult left, InstanceCreationResult right)
		{
			return !(left == right);
		}

		public static bool operator == (InstanceCreationResult left, InstanceCreationResult right)
		{
			// Null on both sides is equal through ReferenceEquals, and a null left with a non-null
			// right is unequal; otherwise the typed Equals decides. That Equals tests other !=
			// null, which re-enters this operator with a null operand and so ends at the
			// ReferenceEquals check without looping.
			return object.ReferenceEquals(left, right) || (!object.ReferenceEquals(left, null) && left.Equals(right));
		}

		public override int GetHashCode()
		{
			// Folds each value into the running hash by multiplying by -1521134295 and adding the
			// next value's hash, relying on unchecked wraparound. Field order matters, and a null
			// field contributes 0.
			return ((EqualityComparer<Type>.Default.GetHashCode(this.ResultType) * -1521134295 + EqualityComparer<object>.Default.GetHashCode(this.instanceValue)) * -1521134295 + EqualityComparer<object[]>.Default.GetHashCode(this.arguments)) * -1521134295 + EqualityComparer<List<PropertyInfo>>.Default.GetHashCode(this.matchedProperties);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as InstanceCreationResult);
		}

		public virtual bool Equals(InstanceCreationResult other)
		{
			return object.ReferenceEquals(this, other) || (other != null && ResultType == other.ResultType && EqualityComparer<object>.Default.Equals(this.instanceValue, other.instanceValue) && EqualityComparer<object[]>.Default.Equals(this.arguments, other.arguments) && EqualityComparer<List<PropertyInfo>>.Default.Equals(this.matchedProperties, other.matchedProperties));
		}

		/// <summary>
		/// Shallow copy through the protected constructor, so the clone shares the same instance,
		/// argument array and property list, and a change to the array through one is visible
		/// through the other.
		/// </summary>
		public virtual InstanceCreationResult Clone()
		{
			return new InstanceCreationResult(this);
		}

		protected InstanceCreationResult(InstanceCreationResult original)
		{
			this.instanceValue = original.instanceValue;
			this.arguments = original.arguments;
			this.matchedProperties = original.matchedProperties;
		}

		/// <summary>
		/// Lets callers write var (value, args, props) = result; to unpack the three fields.
		/// </summary>
		public void Deconstruct(out object instanceValue, out object[] arguments, out List<PropertyInfo> matchedProperties)
		{
			instanceValue = this.InstanceValue;
			arguments = this.Arguments;
			matchedProperties = this.MatchedProperties;
		}

		private readonly object instanceValue;

		private readonly object[] arguments;

		private readonly List<PropertyInfo> matchedProperties;
	}
}

namespace Annotations
{
	/// <summary>
	/// Immutable description of a named entry at a level and index with an item type, and equality
	/// over all four fields plus RuntimeType.
	/// </summary>
	internal class MatrixItem
	: IEquatable<MatrixItem>
	{

		public MatrixItem(string name, int level, int index, Type itemType)
		{
			this.name = name;
			this.level = level;
			this.index = index;
			this.itemType = itemType;
		}

		protected virtual Type RuntimeType
		{
			get
			{
				return typeof(MatrixItem);
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			init
			{
				this.name = value;
			}
		}

		public int Level
		{
			get
			{
				return this.level;
			}
			init
			{
				this.level = value;
			}
		}

		public int Index
		{
			get
			{
				return this.index;
			}
			init
			{
				this.index = value;
			}
		}

		public Type ItemType
		{
			get
			{
				return this.itemType;
			}
			init
			{
				this.itemType = value;
			}
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.Append(@"MatrixItem");
			builder.Append(@" { ");
			if (this.AppendMembers(builder))
			{
				builder.Append(' ');
			}
			builder.Append('}');
			return builder.ToString();
		}

		protected virtual bool AppendMembers(StringBuilder builder)
		{
			RuntimeHelpers.EnsureSufficientExecutionStack();
			builder.Append(@"Name = ");
			builder.Append(this.Name);
			builder.Append(@", Level = ");
			builder.Append(this.Level.ToString());
			builder.Append(@", Index = ");
			builder.Append(this.Index.ToString());
			builder.Append(@", Type = ");
			builder.Append(this.ItemType);
			return true;
		}

		public static bool operator != (MatrixItem left, MatrixItem right)
		{
			return !(left == right);
		}

		public static bool operator == (MatrixItem left, MatrixItem right)
		{
			return object.ReferenceEquals(left, right) || (!object.ReferenceEquals(left, null) && left.Equals(right));
		}

		public override int GetHashCode()
		{
			return (((EqualityComparer<Type>.Default.GetHashCode(this.RuntimeType) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.name)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(this.level)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(this.index)) * -1521134295 + EqualityComparer<Type>.Default.GetHashCode(this.itemType);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as MatrixItem);
		}

		public virtual bool Equals(MatrixItem other)
		{
			// Level and index are compared separately, so two items that swap their level and
			// index values are not equal. The name comparison is ordinal and case-sensitive.
			return object.ReferenceEquals(this, other) || (other != null && RuntimeType == other.RuntimeType && EqualityComparer<string>.Default.Equals(this.name, other.name) && EqualityComparer<int>.Default.Equals(this.level, other.level) && EqualityComparer<int>.Default.Equals(this.index, other.index) && EqualityComparer<Type>.Default.Equals(this.itemType, other.itemType));
		}

		/// <summary>
		/// Virtual so that a derived type can return its own type; this base version always builds
		/// a MatrixItem through the protected copy constructor.
		/// </summary>
		public virtual MatrixItem Clone()
		{
			return new MatrixItem(this);
		}

		protected MatrixItem(MatrixItem original)
		{
			this.name = original.name;
			this.level = original.level;
			this.index = original.index;
			this.itemType = original.itemType;
		}

		public void Deconstruct(out string name, out int level, out int index, out Type itemType)
		{
			name = this.Name;
			level = this.Level;
			index = this.Index;
			itemType = this.ItemType;
		}

		private readonly string name;

		private readonly int level;

		private readonly int index;

		private readonly Type itemType;
	}
}

namespace Annotations
{
	/// <summary>
	/// Immutable pairing of a target type with a file name, path and extended file name. All three
	/// strings take part in equality, compared ordinally, and any of them may be null.
	/// </summary>
	internal class ProjectedType
	: IEquatable<ProjectedType>
	{

		public ProjectedType(Type targetType, string fileName, string path, string extendedFileName)
		{
			this.targetType = targetType;
			this.fileName = fileName;
			this.path = path;
			this.extendedFileName = extendedFileName;
		}

		protected virtual Type ResultType
		{
			get
			{
				return typeof(ProjectedType);
			}
		}

		public Type TargetType
		{
			get
			{
				return this.targetType;
			}
			init
			{
				this.targetType = value;
			}
		}

		public string FileName
		{
			get
			{
				return this.fileName;
			}
			init
			{
				this.fileName = value;
			}
		}

		public string Path
		{
			get
			{
				return this.path;
			}
			init
			{
				this.path = value;
			}
		}

		public string ExtendedFileName
		{
			get
			{
				return this.extendedFileName;
			}
			init
			{
				this.extendedFileName = value;
			}
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.Append(@"ProjectedType");
			builder.Append(@" { ");
			if (this.AppendMembers(builder))
			{
				builder.Append(' ');
			}
			builder.Append('}');
			return builder.ToString();
		}

		protected virtual bool AppendMembers(StringBuilder builder)
		{
			RuntimeHelpers.EnsureSufficientExecutionStack();
			builder.Append(@"Type = ");
			builder.Append(this.TargetType);
			builder.Append(@", FileName = ");
			builder.Append(this.FileName);
			builder.Append(@", Path = ");
			builder.Append(this.Path);
			// The label here is ExtendedFileNameValue, which differs from the property name, so
			// anything matching on this text must use the label.
			builder.Append(@", ExtendedFileNameValue = ");
			builder.Append(this.ExtendedFileName);
			return true;
		}

		public static bool operator != (ProjectedType left, ProjectedType right)
		{
			return !(left == right);
		}

		public static bool operator == (ProjectedType left, ProjectedType right)
		{
			return object.ReferenceEquals(left, right) || (!object.ReferenceEquals(left, null) && left.Equals(right));
		}

		public override int GetHashCode()
		{
			return (((EqualityComparer<Type>.Default.GetHashCode(this.ResultType) * -1521134295 + EqualityComparer<Type>.Default.GetHashCode(this.targetType)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.fileName)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.path)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.extendedFileName);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ProjectedType);
		}

		public virtual bool Equals(ProjectedType other)
		{
			return object.ReferenceEquals(this, other) || (other != null && ResultType == other.ResultType && EqualityComparer<Type>.Default.Equals(this.targetType, other.targetType) && EqualityComparer<string>.Default.Equals(this.fileName, other.fileName) && EqualityComparer<string>.Default.Equals(this.path, other.path) && EqualityComparer<string>.Default.Equals(this.extendedFileName, other.extendedFileName));
		}

		public virtual ProjectedType Clone()
		{
			return new ProjectedType(this);
		}

		protected ProjectedType(ProjectedType original)
		{
			this.targetType = original.targetType;
			this.fileName = original.fileName;
			this.path = original.path;
			this.extendedFileName = original.extendedFileName;
		}

		public void Deconstruct(out Type targetType, out string fileName, out string path, out string extendedFileName)
		{
			targetType = this.TargetType;
			fileName = this.FileName;
			path = this.Path;
			extendedFileName = this.ExtendedFileName;
		}

		private readonly Type targetType;

		private readonly string fileName;

		private readonly string path;

		private readonly string extendedFileName;
	}
}

namespace Annotations
{
	/// <summary>
	/// Immutable pair of flags, FileExists and WriteFile, which this type treats as independent and
	/// never checks against each other.
	/// </summary>
	internal class OutputPath
	: IEquatable<OutputPath>
	{

		public OutputPath(bool fileExists, bool writeFile)
		{
			this.fileExists = fileExists;
			this.writeFile = writeFile;
		}

		protected virtual Type ResultType
		{
			get
			{
				return typeof(OutputPath);
			}
		}

		public bool FileExists
		{
			get
			{
				return this.fileExists;
			}
			init
			{
				this.fileExists = value;
			}
		}

		public bool WriteFile
		{
			get
			{
				return this.writeFile;
			}
			init
			{
				this.writeFile = value;
			}
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			// The printed label is WriteFileContentCheckerResult, not the class name.
			builder.Append(@"WriteFileContentCheckerResult");
			builder.Append(@" { ");
			if (this.AppendMembers(builder))
			{
				builder.Append(' ');
			}
			builder.Append('}');
			return builder.ToString();
		}

		protected virtual bool AppendMembers(StringBuilder builder)
		{
			RuntimeHelpers.EnsureSufficientExecutionStack();
			builder.Append(@"FileExists = ");
			builder.Append(this.FileExists.ToString());
			builder.Append(@", WriteFile = ");
			builder.Append(this.WriteFile.ToString());
			return true;
		}

		public static bool operator != (OutputPath left, OutputPath right)
		{
			return !(left == right);
		}

		public static bool operator == (OutputPath left, OutputPath right)
		{
			return object.ReferenceEquals(left, right) || (!object.ReferenceEquals(left, null) && left.Equals(right));
		}

		public override int GetHashCode()
		{
			// Worked example with M = -1521134295 and T the type hash, where true hashes to 1 and
			// false to 0: (true, false) gives (T*M + 1)*M + 0 = T*M*M + M, while (false, true)
			// gives T*M*M + 1. Swapped flags therefore hash differently.
			return (EqualityComparer<Type>.Default.GetHashCode(this.ResultType) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(this.fileExists)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(this.writeFile);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as OutputPath);
		}

		public virtual bool Equals(OutputPath other)
		{
			return object.ReferenceEquals(this, other) || (other != null && ResultType == other.ResultType && EqualityComparer<bool>.Default.Equals(this.fileExists, other.fileExists) && EqualityComparer<bool>.Default.Equals(this.writeFile, other.writeFile));
		}

		public virtual OutputPath Clone()
		{
			return new OutputPath(this);
		}

		protected OutputPath(OutputPath original)
		{
			this.fileExists = original.fileExists;
			this.writeFile = original.writeFile;
		}

		public void Deconstruct(out bool fileExists, out bool writeFile)
		{
			fileExists = this.FileExists;
			writeFile = this.WriteFile;
		}

		private readonly bool fileExists;

		private readonly bool writeFile;
	}
}

namespace App.Files
{
	/// <summary>
	/// Mutable holder of a tick count and a list of generated file entries. Both setters replace
	/// the value wholesale, and Entries starts as an empty list.
	/// </summary>
	internal class LoadedModuleInfo
	: ResultHandler
	{

		public long Ticks
		{
			get
			{
				return this.ticks;
			}
			set
			{
				this.ticks = value;
			}
		}

		public List<GeneratedFile> Entries
		{
			get
			{
				return this.entries;
			}
			set
			{
				this.entries = value;
			}
		}

		private long ticks;

		private List<GeneratedFile> entries = new List<GeneratedFile>();
	}
}

namespace App.Files
{
	/// <summary>
	/// Decides how raw assembly bytes are loaded from two members of the registration captured at
	/// construction, delegating the actual load to the wrapped loader.
	/// </summary>
	internal class CompositeAssemblyLoader
	: AssemblyLoader
	{

		public CompositeAssemblyLoader(ContextRegistration registration, AssemblyLoaderBase loader)
		{
			this.registration = registration;
			this.loader = loader;
		}

		/// <summary>
		/// Normal load whenever a constructor selector or a type predicate is set, since those run
		/// against the loaded types; only otherwise is an
		/// inspection-only load tried first. Exceptions other than PlatformNotSupportedException
		/// are not caught, so a malformed image still fails from the reflection-only attempt.
		/// </summary>
		public Assembly LoadWithFallback(byte[] raw)
		{
			if (this.registration.ConstructorSelector != null || this.registration.ShouldIncludeType != null)
			{
				return this.loader.LoadAssembly(raw);
			}
			try
			{
				return this.loader.LoadReflectionOnly(raw);
			}
			catch (PlatformNotSupportedException)
			{
				return this.loader.LoadAssembly(raw);
			}
		}

		private readonly ContextRegistration registration;

		private readonly AssemblyLoaderBase loader;
	}
}

namespace App.Files
{
	/// <summary>
	/// Thin adapter that forwards raw bytes to the Assembly static loaders with no caching, so each
	/// call invokes the runtime loader again even for identical bytes.
	/// </summary>
	internal class DefaultAssemblyLoader
	: AssemblyLoaderBase
	{

		public Assembly LoadAssembly(byte[] raw)
		{
			return Assembly.Load(raw);
		}

		public Assembly LoadReflectionOnly(byte[] raw)
		{
			// The assembly returned here can be inspected but its code cannot be executed.
			return Assembly.ReflectionOnlyLoad(raw);
		}
	}
}
