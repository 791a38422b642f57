using System.Collections.Generic;
using Builders;

namespace Abstractions
{
    /// <summary>
    /// Mutable holder for one operation's settings. Each list setter stores the caller's list
    /// itself, not a copy, so later changes to that list show through the getters.
    /// </summary>
    internal class OperationParameters
    {
        private string name = "";
        private List<TypeBinding> parameters = new List<TypeBinding>();
        private bool isEnabled;
        private bool isCached;
        private int maxRetries;
        private int timeoutSeconds;
        private bool isAsync;
        private List<ParameterModel> headers = new List<ParameterModel>();

        public string GetName()
        {
            return name;
        }
        public void SetName(string newValue)
        {
            name = newValue;
        }
        public ExtensionResult Template { get; set; }
        public List<TypeBinding> GetParameters()
        {
            return parameters;
        }
        /// <summary>
        /// This overload replaces the list returned by GetParameters, not the headers. The overload
        /// taking ParameterModel items sets the headers.
        /// </summary>
        public void SetHeaders(List<TypeBinding> newValue)
        {
            parameters = newValue;
        }
        public bool GetIsEnabled()
        {
            return isEnabled;
        }
        public void SetIsEnabled(bool newValue)
        {
            isEnabled = newValue;
        }
        public bool GetIsCached()
        {
            return isCached;
        }
        public void SetIsCached(bool newValue)
        {
            isCached = newValue;
        }
        public int GetMaxRetries()
        {
            return maxRetries;
        }
        public void SetMaxRetries(int newValue)
        {
            maxRetries = newValue;
        }
        public int GetTimeoutSeconds()
        {
            return timeoutSeconds;
        }
        public void SetTimeoutSeconds(int newValue)
        {
            timeoutSeconds = newValue;
        }
        public bool GetIsAsync()
        {
            return isAsync;
        }
        public void SetIsAsync(bool newValue)
        {
            isAsync = newValue;
        }
        public string Route { get; set; }
        public List<ParameterModel> GetHeaders()
        {
            return headers;
        }
        /// <summary>
        /// Replaces the header list. Passing null makes GetHeaders return null.
        /// </summary>
        public void SetHeaders(List<ParameterModel> newValue)
        {
            headers = newValue;
        }
    }
}
