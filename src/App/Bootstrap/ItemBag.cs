using EvteNia.OpenApi.Models;
using System;

namespace App.Bootstrap
{
    internal class ItemBag
    {
        /// <summary>
        /// False until SetEnabled is called.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Null until set, and setters accept null, so both filter getters can return null.
        /// </summary>
        private Func<IOperationContext, bool> operationFilter;

        private Func<IHeaderFilterContext, bool> headerFilter;
        public void SetEnabled(bool value) => this.enabled = value;
        public bool GetEnabled() => this.enabled;

        public void SetOperationFilter(Func<IOperationContext, bool> value) => this.operationFilter = value;
        public Func<IOperationContext, bool> GetOperationFilter() => this.operationFilter;

        public void SetHeaderFilter(Func<IHeaderFilterContext, bool> value) => this.headerFilter = value;
        public Func<IHeaderFilterContext, bool> GetHeaderFilter() => this.headerFilter;
    }
}
