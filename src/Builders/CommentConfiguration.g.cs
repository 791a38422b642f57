using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Annotations;
namespace Builders
{
    /// <summary>
    /// Comment configuration for methods and other documentable elements
    /// </summary>
    internal class CommentConfiguration : global::System.IEquatable<CommentConfiguration>
    {
        private readonly string _commentText;
        private readonly global::System.Collections.Generic.List<ItemInfo> _templateReferences;
        /// <summary>
        /// Initializes a new instance of the <see cref="CommentConfiguration" /> class.
        /// </summary>
        /// <param name="commentText">The comment.</param>
        /// <param name="templateReferences">The reference template names.</param>
        public CommentConfiguration(string commentText, global::System.Collections.Generic.List<ItemInfo> templateReferences)
        {
            _commentText = commentText;
            _templateReferences = templateReferences;
        }
        protected virtual global::System.Type ComparisonType => typeof(CommentConfiguration);
        /// <summary>
        /// Gets the comment.
        /// </summary>
        public string CommentText
        {
            get
            {
                return _commentText;
            }
            init
            {
                _commentText = value;
            }
        }
        /// <summary>
        /// Gets the reference template names.
        /// </summary>
        public global::System.Collections.Generic.List<ItemInfo> TemplateReferences
        {
            get
            {
                return _templateReferences;
            }
            init
            {
                _templateReferences = value;
            }
        }
        public override string ToString()
        {
            var builder = new global::System.Text.StringBuilder();
            builder.Append("CommentConfiguration");
            builder.Append(" { ");
            if (AppendFields(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
        protected virtual bool AppendFields(global::System.Text.StringBuilder builder)
        {
            global::System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append("CommentText = ");
            builder.Append((object)CommentText);
            builder.Append(", TemplateReferences = ");
            builder.Append((object)TemplateReferences);
            return true;
        }
        public static bool operator !=(CommentConfiguration lhs, CommentConfiguration rhs)
        {
            return !(lhs == rhs);
        }
        public static bool operator ==(CommentConfiguration lhs, CommentConfiguration rhs)
        {
            return object.ReferenceEquals(lhs, rhs) || (lhs is object && lhs.Equals(rhs));
        }
        public override int GetHashCode()
        {
            return (global::System.Collections.Generic.EqualityComparer<global::System.Type>.Default.GetHashCode(ComparisonType) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_commentText)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<global::System.Collections.Generic.List<ItemInfo>>.Default.GetHashCode(_templateReferences);
        }
        public override bool Equals(object? obj)
        {
            return Equals(obj as CommentConfiguration);
        }
        public virtual bool Equals(CommentConfiguration other)
        {
            return object.ReferenceEquals(this, other) || (other is object
                    && ComparisonType == other.ComparisonType && global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_commentText, other._commentText)
                    && global::System.Collections.Generic.EqualityComparer<global::System.Collections.Generic.List<ItemInfo>>.Default.Equals(_templateReferences, other._templateReferences) );
        }
        public virtual CommentConfiguration Clone()
        {
            return new CommentConfiguration(this);
        }
        protected CommentConfiguration(CommentConfiguration other)
        {
            _commentText = other._commentText;
            _templateReferences = other._templateReferences;
        }
        public void Deconstruct(
            out string commentText,
            out global::System.Collections.Generic.List<ItemInfo> templateReferences)
        {
            commentText = this.CommentText;
            templateReferences = this.TemplateReferences;
        }
    }
}
