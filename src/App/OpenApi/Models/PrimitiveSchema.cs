/*
 * Stores the constraints of a primitive schema (name, category, nullability, length and value
 * bounds, pattern, default and format) in private fields with Get/Set pairs and no validation.
 * Length and value bounds are written through SetIsEnabled and SetIsVisible overloads, so the
 * argument type, not the method name, decides which field changes.
 */
namespace App.OpenApi.Models
{
    internal partial class PrimitiveSchema
    {
        private string name;
        private string category;
        private bool isNullable;
        /// <summary>
        /// The nullable bounds stay null until set, and nothing checks that a minimum is at or
        /// below its maximum, so a minLength of 5 with a maxLength of 3 is stored as given.
        /// </summary>
        private int? minLength;
        private int? maxLength;
        private string pattern;
        private decimal? minValue;
        private decimal? maxValue;
        private bool? isEnabled;
        private bool? isVisible;
        private object defaultValue;
        private string format;

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public string GetCategory()
        {
            return category;
        }

        public void SetCategory(string value)
        {
            category = value;
        }

        public bool GetIsNullable()
        {
            return isNullable;
        }

        public void SetIsNullable(bool value)
        {
            isNullable = value;
        }

        public int? GetMinLength()
        {
            return minLength;
        }

        /// <summary>
        /// Stores into minLength: SetIsEnabled(5) resolves to this int? overload, while
        /// SetIsEnabled(5m) reaches minValue and SetIsEnabled((bool?)true) reaches isEnabled.
        /// </summary>
        public void SetIsEnabled(int? value)
        {
            minLength = value;
        }

        public int? GetMaxLength()
        {
            return maxLength;
        }

        public void SetIsVisible(int? value)
        {
            maxLength = value;
        }

        public string GetPattern()
        {
            return pattern;
        }

        public void SetPattern(string value)
        {
            pattern = value;
        }

        public decimal? GetMinValue()
        {
            return minValue;
        }

        public void SetIsEnabled(decimal? value)
        {
            minValue = value;
        }

        public decimal? GetMaxValue()
        {
            return maxValue;
        }

        public void SetIsVisible(decimal? value)
        {
            maxValue = value;
        }

        public bool? GetIsEnabled()
        {
            return isEnabled;
        }

        /// <summary>
        /// An untyped null is ambiguous across the three SetIsEnabled overloads, and likewise
        /// across the three SetIsVisible overloads, so clearing a field needs a cast such as
        /// (bool?)null.
        /// </summary>
        public void SetIsEnabled(bool? value)
        {
            isEnabled = value;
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
