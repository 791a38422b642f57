/*
 * Holds settings for the SchemaDefinition that keeps it as arrayType: private fields behind
 * Get/Set method pairs that only read or write the field, with no checks or side effects.
 */
namespace App.OpenApi.Models
{
    internal partial class ArrayConstraints
    {
        private string code;

        private bool isActive;

        /// <summary>
        /// The nullable ints and bool keep null apart from 0 or false, and no setter checks a
        /// range, so a negative sortOrder or width is stored as given.
        /// </summary>
        private int? sortOrder;

        private int? width;

        private bool? isVisible;

        /// <summary>
        /// Typed as object, so any reference or boxed value fits, and GetDefaultValue returns the
        /// same reference that was set.
        /// </summary>
        private object defaultValue;

        /// <summary>
        /// Setting this to the SchemaDefinition that holds this object as its arrayType forms a
        /// cycle, and nothing here prevents that.
        /// </summary>
        private SchemaDefinition options;

        private string format;

        public string GetCode()
        {
            return code;
        }

        public void SetCode(string value)
        {
            code = value;
        }

        public bool GetIsActive()
        {
            return isActive;
        }

        public void SetIsActive(bool value)
        {
            isActive = value;
        }

        public int? GetSortOrder()
        {
            return sortOrder;
        }

        public void SetSortOrder(int? value)
        {
            sortOrder = value;
        }

        public int? GetWidth()
        {
            return width;
        }

        public void SetWidth(int? value)
        {
            width = value;
        }

        public bool? GetIsVisible()
        {
            return isVisible;
        }

        public void SetIsVisible(bool? value)
        {
            isVisible = value;
        }

        public object GetDefaultValue()
        {
            return defaultValue;
        }

        public void SetDefaultValue(object value)
        {
            defaultValue = value;
        }

        public SchemaDefinition GetOptions()
        {
            return options;
        }

        public void SetOptions(SchemaDefinition value)
        {
            options = value;
        }

        public string GetFormat()
        {
            return format;
        }

        public void SetFormat(string value)
        {
            format = value;
        }
    }
}
