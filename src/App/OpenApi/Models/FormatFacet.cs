/*
 * Stores one facet that a SchemaDefinition holds through SetFormat: private fields behind Get/Set
 * method pairs that copy values in and out without checks, plus a settable Items list.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models
{
    internal partial class FormatFacet
    {
        private string name;

        private object value;

        private bool isNegated;

        /// <summary>
        /// Minimum and maximum are set separately and never compared here, and null for either one
        /// is distinct from 0.
        /// </summary>
        private decimal? minimum;

        private decimal? maximum;

        private bool? isRequired;

        private bool? isDefault;

        /// <summary>
        /// The counts work the same way: nullable ints that are not checked against each other or
        /// for negative values.
        /// </summary>
        private int? minCount;

        private int? maxCount;

        private string operatorName;

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public object GetValue()
        {
            return value;
        }

        /// <summary>
        /// The parameter has the same name as the field, so this.value is required; a bare value =
        /// value would assign the parameter to itself and leave the field unchanged.
        /// </summary>
        public void SetValue(object value)
        {
            this.value = value;
        }

        public bool GetIsNegated()
        {
            return isNegated;
        }

        public void SetIsNegated(bool value)
        {
            isNegated = value;
        }

        public decimal? GetMinimum()
        {
            return minimum;
        }

        public void SetMinimum(decimal? value)
        {
            minimum = value;
        }

        public decimal? GetMaximum()
        {
            return maximum;
        }

        public void SetMaximum(decimal? value)
        {
            maximum = value;
        }

        public bool? GetIsRequired()
        {
            return isRequired;
        }

        public void SetIsRequired(bool? value)
        {
            isRequired = value;
        }

        public bool? GetIsDefault()
        {
            return isDefault;
        }

        public void SetIsDefault(bool? value)
        {
            isDefault = value;
        }

        public int? GetMinCount()
        {
            return minCount;
        }

        public void SetMinCount(int? value)
        {
            minCount = value;
        }

        public int? GetMaxCount()
        {
            return maxCount;
        }

        public void SetMaxCount(int? value)
        {
            maxCount = value;
        }

        public string GetOperatorName()
        {
            return operatorName;
        }

        public void SetOperatorName(string value)
        {
            operatorName = value;
        }

        /// <summary>
        /// Has no initializer, so Items is null until it is assigned, unlike the collection
        /// properties of ObjectSchema.
        /// </summary>
        public List<object> Items { get; set; }
    }
}
