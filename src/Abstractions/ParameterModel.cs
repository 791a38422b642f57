/*
 * Describes one parameter: its value type, name, display text, format, validator, required and
 * nullable state, current value, example, pattern and visibility flags. Every value is stored and
 * returned without checks or conversion. Label, Description, Placeholder and Hint start as empty
 * strings, while name, format, example and pattern start null, so code reading those four must
 * handle null.
 */
using Builders;

namespace Abstractions
{
    internal class ParameterModel
    {
        private ExtensionResult valueType;
        private string name;
        private string format;
        /// <summary>
        /// Typed as ParameterLocation despite the validator name. GetValidator and SetValidator
        /// read and write this field.
        /// </summary>
        private ParameterLocation validator;
        /// <summary>
        /// A new parameter is required unless SetIsRequired(false) is called. isNullable, isHidden
        /// and isDeprecated all default to false.
        /// </summary>
        private bool isRequired = true;
        /// <summary>
        /// Typed as object, so any value, including a boxed number or null, is accepted, and
        /// callers must cast it when they read it back.
        /// </summary>
        private object currentValue;
        private string example;
        private string pattern;
        private bool isNullable;
        private bool isHidden;
        private bool isDeprecated;

        public ExtensionResult GetValueType()
        {
            return valueType;
        }
        public void SetValueType(ExtensionResult newValue)
        {
            valueType = newValue;
        }
        /// <summary>
        /// These display strings default to empty strings rather than null, so their length can be
        /// read or they can be concatenated without a null check.
        /// </summary>
        public string Label { get; set; } = string.Empty;
        public string GetName()
        {
            return name;
        }
        public void SetName(string newValue)
        {
            name = newValue;
        }
        public string Description { get; set; } = string.Empty;
        public string Placeholder { get; set; } = string.Empty;
        public string Hint { get; set; } = string.Empty;
        public string GetFormat()
        {
            return format;
        }
        public void SetFormat(string newValue)
        {
            format = newValue;
        }
        public ParameterLocation GetValidator()
        {
            return validator;
        }
        public void SetValidator(ParameterLocation newValue)
        {
            validator = newValue;
        }
        public bool GetIsRequired()
        {
            return isRequired;
        }
        public void SetIsRequired(bool newValue)
        {
            isRequired = newValue;
        }
        public object GetCurrentValue()
        {
            return currentValue;
        }
        public void SetCurrentValue(object newValue)
        {
            currentValue = newValue;
        }
        public string GetExample()
        {
            return example;
        }
        public void SetExample(string newValue)
        {
            example = newValue;
        }
        public string GetPattern()
        {
            return pattern;
        }
        public void SetPattern(string newValue)
        {
            pattern = newValue;
        }
        public bool GetIsNullable()
        {
            return isNullable;
        }
        public void SetIsNullable(bool newValue)
        {
            isNullable = newValue;
        }
        public bool GetIsHidden()
        {
            return isHidden;
        }
        public void SetIsHidden(bool newValue)
        {
            isHidden = newValue;
        }
        public bool GetIsDeprecated()
        {
            return isDeprecated;
        }
        public void SetIsDeprecated(bool newValue)
        {
            isDeprecated = newValue;
        }
    }
}
