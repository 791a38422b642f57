/*
 * Collects a comment text plus an ordered list of named placeholders, each bound to a type, a type
 * name or a value factory, and turns them into a CommentConfiguration. Callers chain
 * AddPlaceholder overloads. Each overload checks its arguments, adds one entry to the shared
 * placeholders list or sets the text, and returns the builder. Build then hands over the text and
 * that list. Entries keep call order, and repeated placeholder names are not rejected.
 */
#nullable enable
using Annotations;
using App.Extensions;
using App.Files;
using Builders;
using Configuration;
using System;
using System.Collections;
using System.Collections.Generic;

namespace App.PropertyTracking
{
    internal class TemplateBuilder : CommentBuilder
    {
        private string? commentText;

        public string? CommentText
        {
            get
            {
                return this.commentText;
            }
        }

        /// <summary>
        /// Every overload that takes a placeholder name appends here. GetPlaceholders returns this
        /// same list, so entries added later are visible through an earlier result.
        /// </summary>
        private readonly List<ItemInfo> placeholders = [];

        public IEnumerable<ItemInfo> GetPlaceholders()
        {
            return this.placeholders;
        }

        /// <summary>
        /// Despite the name, this sets the comment text rather than adding a placeholder. Calling
        /// it again replaces the earlier text.
        /// </summary>
        public CommentBuilder AddPlaceholder(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentException("Comment text cannot be null or empty", "text");
            }

            this.commentText = text;
            return this;
        }

        /// <summary>
        /// Picks the entry kind from the runtime type of the reference. An ExtensionResult is
        /// stored as is. A RecordWrapper contributes its source relationship. Any other reference
        /// is accepted only through its metadata markers.
        /// </summary>
        public CommentBuilder AddPlaceholder(string placeholder, ITypeReference type)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                throw new ArgumentException("Placeholder cannot be null or empty", "placeholder");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            ExtensionResult? result;
            if ((result = type as ExtensionResult) == null)
            {
                RecordWrapper? wrapper;
                if ((wrapper = type as RecordWrapper) == null)
                {
                    // Only the presence of the IsTypeReference key counts, not its value. TypeName
                    // must hold a string, or the union check below is tried instead.
                    if ((type.Metadata?.ContainsKey("IsTypeReference") ?? false) && type.Metadata.TryGetValue("TypeName", out object value) && value is string text)
                    {
                        // The descriptor list is empty here, as when the string overload is called
                        // with no custom files.
                        this.placeholders.Add(new FileSet(placeholder, text, []));
                    }
                    else
                    {
                        if ((type.Metadata?.ContainsKey("IsUnionType") ?? false) && type.Metadata.TryGetValue("TypeName", out object value2) && value2 is string typeName)
                        {
                            this.placeholders.Add(new FileSet(placeholder, typeName));
                            return this;
                        }

                        // Reached when neither marker is present or TypeName is missing or not a
                        // string.
                        throw new ArgumentException("Unknown IType implementation: " + type.GetType().Name, "type");
                    }
                }
                else
                {
                    ItemSink sink = wrapper.Source.Relationship;
                    // The sink is cast to Type before it is stored.
                    this.placeholders.Add(new ItemInfo(placeholder, (Type)sink));
                }
            }
            else
            {
                this.placeholders.Add(new ItemInfo(placeholder, result));
            }

            return this;
        }

        public CommentBuilder AddPlaceholder(string placeholder, Type type)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                throw new ArgumentException("Placeholder cannot be null or empty", "placeholder");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            this.placeholders.Add(new ItemInfo(placeholder, type));
            return this;
        }

        public CommentBuilder AddPlaceholder(string placeholder, ExtensionResult templateType)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                throw new ArgumentException("Placeholder cannot be null or empty", "placeholder");
            }

            if (templateType == null)
            {
                throw new ArgumentNullException("templateType");
            }

            this.placeholders.Add(new ItemInfo(placeholder, templateType));
            return this;
        }

        /// <summary>
        /// When the caller passes no descriptors, customFiles is an empty array.
        /// </summary>
        public CommentBuilder AddPlaceholder(string placeholder, string typeName, params TypeDescriptor[] customFiles)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                throw new ArgumentException("Placeholder cannot be null or empty", "placeholder");
            }

            if (string.IsNullOrWhiteSpace(typeName))
            {
                throw new ArgumentException("Type name cannot be null or empty", "typeName");
            }

            this.placeholders.Add(new FileSet(placeholder, typeName, customFiles));
            return this;
        }

        public CommentBuilder AddPlaceholder(string placeholder, Func<string> valueFactory)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                throw new ArgumentException("Placeholder cannot be null or empty", "placeholder");
            }

            if (valueFactory == null)
            {
                throw new ArgumentNullException("valueFactory");
            }

            // The factory is only stored here. It is not called while the placeholder is added.
            this.placeholders.Add(new ValueRegistration(placeholder, valueFactory));
            return this;
        }

        internal CommentConfiguration Build()
        {
            // With no comment text set, an empty string is used. The builder's own placeholder
            // list is passed in, and the builder's state is not reset.
            return new CommentConfiguration(this.commentText ?? string.Empty, this.placeholders);
        }
    }
}
