using System;
using System.Collections.Generic;
using System.Linq;
using App.Extensions;

namespace App.PropertyTracking
{
    /// <summary>
    /// Only reference types that are ItemSinks whose UnderlyingType is an ItemOptions with IsEnabled are
    /// kept. Both methods query the project context again on every call.
    /// </summary>
    internal class TypeCatalog : IAliasSource
    {
        private readonly IProjectContext dataProvider;

        public TypeCatalog(
            IProjectContext dataProvider
            )
        {
            this.dataProvider = dataProvider;
        }

        /// <summary>
        /// Names come from Type.Name, so same-named types from different namespaces both appear and
        /// are not deduplicated.
        /// </summary>
        public List<string> GetTypeNames()
        {
            return dataProvider.Types
                .Where(p => p is ItemSink sink && sink.UnderlyingType is ItemOptions options && options.IsEnabled)
                .Select(x => x.Name).ToList();
        }

        public List<Type> GetTypes()
        {
            return dataProvider.Types
                .Where(x => x is ItemSink sink && sink.UnderlyingType is ItemOptions options && options.IsEnabled)
                .ToList();
        }
    }
}
