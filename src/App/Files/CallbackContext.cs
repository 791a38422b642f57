/*
 * Carries the settings for one property: caption, tag, type name, default value, its
 * PropertyDefinition, the key, nullable and stored flags, and optional callbacks. Some values use
 * get/set method pairs over private fields, and others are auto-properties.
 */
#nullable enable
namespace App.Files
{
    using System;

    using App.OpenApi.Models;

    using Builders;

    internal class CallbackContext
    {
        public string GetCaption() => caption;

        public void SetCaption(string value) => caption = value;

        public string? TypeName { get; set; }

        public string GetTag() => tag;

        public void SetTag(string value) => tag = value;

        public object? DefaultValue { get; set; }

        public PropertyDefinition GetMetadata() => metadata;

        public void SetMetadata(PropertyDefinition value) => metadata = value;

        public bool GetIsNullable() => isNullable;

        public void SetIsNullable(bool value) => isNullable = value;

        public bool GetIsKey() => isKey;

        public void SetIsKey(bool value) => isKey = value;

        public bool GetIsStored() => isStored;

        public void SetIsStored(bool value) => isStored = value;

        /// <summary>
        /// Both callbacks default to null, so any caller that uses them must check for null first.
        /// </summary>
        public Action? InitializeCallback { get; set; }

        public Action<CommentBuilder>? ConfigureCallback { get; set; }

        /// <summary>
        /// This field has no initializer, so GetMetadata returns null until SetMetadata is called,
        /// even though the type is non-nullable.
        /// </summary>
        private PropertyDefinition metadata;

        private bool isNullable;

        private bool isKey;

        private bool isStored;

        /// <summary>
        /// Caption and tag start out empty, so their getters return an empty string, not null,
        /// before they are set.
        /// </summary>
        private string caption = string.Empty;

        private string tag = string.Empty;
    }
}
