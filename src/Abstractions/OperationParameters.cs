/*
 * Holds the parameter set for one operation: a name, a list of type bindings, required and
 * optional counts, several flags and a separate list of grouped parameter models. All of it is
 * stored through plain Get and Set methods or auto-properties. The counts are stored independently
 * of the lists, so nothing here recomputes them when a list changes, and callers must keep them
 * consistent.
 */
using System.Collections.Generic;
using Builders;

namespace Abstractions
{
    internal class OperationParameters
    {
        private string name = "";
        private List<TypeBinding> parameters = new List<TypeBinding>();
        private bool hasUnionParameters;
        private bool isCached;
        /// <summary>
        /// Starts at zero and is not derived from parameters. For example, setting a list of three
        /// bindings leaves this at zero until SetRequiredCount is called, and optionalCount behaves
        /// the same way.
        /// </summary>
        private int requiredCount;
        private int optionalCount;
        private bool isGrouped;
        private List<ParameterModel> groupedParameters = new List<ParameterModel>();

        public string GetName()
        {
            return name;
        }
        public void SetName(string newValue)
        {
            name = newValue;
        }
        /// <summary>
        /// Template and InputType are auto-properties with no initializer, so both are null on a
        /// new instance.
        /// </summary>
        public ExtensionResult Template { get; set; }
        /// <summary>
        /// Returns the stored list rather than a copy, so adding bindings through the result
        /// changes this object without touching the counts.
        /// </summary>
        public List<TypeBinding> GetParameters()
        {
            return parameters;
        }
        public void SetParameters(List<TypeBinding> newValue)
        {
            parameters = newValue;
        }
        public bool GetHasUnionParameters()
        {
            return hasUnionParameters;
        }
        public void SetHasUnionParameters(bool newValue)
        {
            hasUnionParameters = newValue;
        }
        public bool GetIsCached()
        {
            return isCached;
        }
        public void SetIsCached(bool newValue)
        {
            isCached = newValue;
        }
        public int GetRequiredCount()
        {
            return requiredCount;
        }
        public void SetRequiredCount(int newValue)
        {
            requiredCount = newValue;
        }
        public int GetOptionalCount()
        {
            return optionalCount;
        }
        public void SetOptionalCount(int newValue)
        {
            optionalCount = newValue;
        }
        public bool GetIsGrouped()
        {
            return isGrouped;
        }
        public void SetIsGrouped(bool newValue)
        {
            isGrouped = newValue;
        }
        public string InputType { get; set; }
        /// <summary>
        /// Returns the stored list, which starts empty, so items added through it become part of
        /// this object's grouped parameters.
        /// </summary>
        public List<ParameterModel> GetGroupedParameters()
        {
            return groupedParameters;
        }
        /// <summary>
        /// Replaces the grouped parameter list. Passing null makes GetGroupedParameters return null.
        /// </summary>
        public void SetGroupedParameters(List<ParameterModel> newValue)
        {
            groupedParameters = newValue;
        }
    }
}
