/*
 * Holds one endpoint's settings in private fields behind paired Get and Set methods, with no logic
 * beyond storing and returning values. Strings start empty, the three lists start as new empty
 * instances, security starts null, the two counts start at zero, and visible is the only flag that
 * starts true. Setters store whatever they receive, null included, without checking or copying it,
 * so callers share state with the spec.
 */
using System.Collections.Generic;

namespace Abstractions
{
    internal class EndpointSpec
    {
        private string verb = "";
        private string pathTemplate = "";
        private string summary = "";
        private string description = "";
        /// <summary>
        /// GetTags returns this same list object, so a caller that adds to its result changes this
        /// spec's tags directly.
        /// </summary>
        private List<string> tags = new List<string>();
        /// <summary>
        /// GetQueryParameters hands out this list itself. Calling SetQueryParameters with a
        /// List&lt;TypeBinding&gt; swaps in a new list, and a reference taken earlier then no
        /// longer reflects this spec.
        /// </summary>
        private List<TypeBinding> queryParameters = new List<TypeBinding>();
        private List<string> produces = new List<string>();
        /// <summary>
        /// Null until SetSecurity is called, so code reading GetSecurity must handle a missing
        /// value.
        /// </summary>
        private SecurityOptions security;
        /// <summary>
        /// Zero until set, and no range is enforced, so a zero or negative page size is stored as
        /// given.
        /// </summary>
        private int pageSize;
        /// <summary>
        /// Stored with no bounds check, the same as pageSize; zero is both the default and a legal
        /// stored value.
        /// </summary>
        private int retryCount;
        /// <summary>
        /// A new spec counts as visible unless SetVisible(false) is called. The other four flags
        /// default to false.
        /// </summary>
        private bool visible = true;
        private bool requiresAuth;
        private bool deprecated;
        private bool readOnly;
        private bool idempotent;

        public string GetVerb()
        {
            return verb;
        }
        public void SetVerb(string newValue)
        {
            verb = newValue;
        }
        public string GetPathTemplate()
        {
            return pathTemplate;
        }
        public void SetPathTemplate(string newValue)
        {
            pathTemplate = newValue;
        }
        public string GetSummary()
        {
            return summary;
        }
        public void SetSummary(string newValue)
        {
            summary = newValue;
        }
        public string GetDescription()
        {
            return description;
        }
        public void SetDescription(string newValue)
        {
            description = newValue;
        }
        public List<string> GetTags()
        {
            return tags;
        }
        public void SetQueryParameters(List<string> newValue)
        {
            tags = newValue;
        }
        public List<TypeBinding> GetQueryParameters()
        {
            return queryParameters;
        }
        public void SetQueryParameters(List<TypeBinding> newValue)
        {
            queryParameters = newValue;
        }
        public List<string> GetProduces()
        {
            return produces;
        }
        public void SetProduces(List<string> newValue)
        {
            produces = newValue;
        }
        public SecurityOptions GetSecurity()
        {
            return security;
        }
        public void SetSecurity(SecurityOptions newValue)
        {
            security = newValue;
        }
        public int GetPageSize()
        {
            return pageSize;
        }
        public void SetPageSize(int newValue)
        {
            pageSize = newValue;
        }
        public int GetRetryCount()
        {
            return retryCount;
        }
        public void SetRetryCount(int newValue)
        {
            retryCount = newValue;
        }
        public bool GetVisible()
        {
            return visible;
        }
        public void SetVisible(bool newValue)
        {
            visible = newValue;
        }
        public bool GetRequiresAuth()
        {
            return requiresAuth;
        }
        public void SetRequiresAuth(bool newValue)
        {
            requiresAuth = newValue;
        }
        public bool GetDeprecated()
        {
            return deprecated;
        }
        public void SetDeprecated(bool newValue)
        {
            deprecated = newValue;
        }
        public bool GetReadOnly()
        {
            return readOnly;
        }
        public void SetReadOnly(bool newValue)
        {
            readOnly = newValue;
        }
        public bool GetIdempotent()
        {
            return idempotent;
        }
        public void SetIdempotent(bool newValue)
        {
            idempotent = newValue;
        }
    }
}
