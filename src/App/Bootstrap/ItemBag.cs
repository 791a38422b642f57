/*
 * Holds one flag and two predicate delegates; each is reachable through a Set/Get method pair and
 * through properties that read and write the same backing field. Setters store what they are
 * given, so a null filter reads back as null.
 */
using EvteNia.OpenApi.Models;
using System;

namespace App.Bootstrap
{
    internal class ItemBag
    {
        /// <summary>
        /// Shared by SetEnabled/GetEnabled, StrictMode and Naming, so writing any one changes what
        /// the others read: after SetEnabled(true), Naming = false makes GetEnabled() return false.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Backs both SetOperationFilter/GetOperationFilter and FilterRules.
        /// </summary>
        private Func<IOperationContext, bool> operationFilter;

        /// <summary>
        /// Backs both SetHeaderFilter/GetHeaderFilter and GenerationSettings.
        /// </summary>
        private Func<IHeaderFilterContext, bool> headerFilter;
        public void SetEnabled(bool value) => this.enabled = value;
        public bool GetEnabled() => this.enabled;

        public void SetOperationFilter(Func<IOperationContext, bool> value) => this.operationFilter = value;
        public Func<IOperationContext, bool> GetOperationFilter() => this.operationFilter;

        public void SetHeaderFilter(Func<IHeaderFilterContext, bool> value) => this.headerFilter = value;
        public Func<IHeaderFilterContext, bool> GetHeaderFilter() => this.headerFilter;

        /// <summary>
        /// Strict validation, the flag that SetEnabled stores; the options builders copy it through
        /// Naming, and the two filters through FilterRules and GenerationSettings.
        /// </summary>
        public bool StrictMode { get => this.enabled; set => this.enabled = value; }
        public bool Naming { get => this.enabled; set => this.enabled = value; }
        public Func<IOperationContext, bool> FilterRules { get => this.operationFilter; set => this.operationFilter = value; }
        public Func<IHeaderFilterContext, bool> GenerationSettings { get => this.headerFilter; set => this.headerFilter = value; }
    }
}
