/*
 * Gathers the path items of every schema root into one list. For each custom item, it runs the
 * registrar over options seeded with the item's name and path, then writes the resulting file
 * name, path and array flag back onto the item. Items change in place, and the returned list holds
 * every item, custom or not.
 */
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;
using Builders;

namespace App.Files
{
    internal class ItemResolver : IExtraTypeSource
    {
        private readonly ContextRegistration swaggerDocumentRetriever;
        private readonly ITypeConfigurationRegistrar operationProcessor;
        private readonly IStringNormalizer urlTemplateFactory;

        public ItemResolver(
            ContextRegistration swaggerDocumentRetriever,
            ITypeConfigurationRegistrar operationProcessor,
            IStringNormalizer urlTemplateFactory)
        {
            this.swaggerDocumentRetriever = swaggerDocumentRetriever;
            this.operationProcessor        = operationProcessor;
            this.urlTemplateFactory = urlTemplateFactory;
        }

        public List<CodeItem> ResolveAll()
        {
            var swaggerOperations = this.swaggerDocumentRetriever.GetSchemaRoots();

            var apis = swaggerOperations.SelectMany(d => d.Paths).ToList();
            foreach (var api in apis.Where(d=>d.IsCustom()))
            {
                this.ProcessApi(api);
            }

            return apis;
        }

        private void ProcessApi(CodeItem api)
        {
            var method = new ItemOptions(api.GetName(), api.GetPath(), isEnabled: false);
            var opts = new ItemResolution(api.GetTypes(), new ItemSink(method));
            opts.SetColumnName(api.GetName());
            // Seeding the table name with the current path means the path is set back to its own
            // value unless Configure clears or replaces it, so "/orders" stays "/orders".
            opts.SetTableName(api.GetPath());
            // Configure must run before the getters below, which read what it leaves in the
            // options.
            this.operationProcessor.Configure(method, opts);

            // The file name falls back to the item's own name when the naming rules give none.
            if (!string.IsNullOrEmpty(opts.GetFullName()))
            {
                api.SetFileName(opts.GetFullName());
            }
            else
            {
                api.SetFileName(api.GetName());
            }

            // A configured path wins. Otherwise the normalized file name is used. If both are empty,
            // the existing path is kept.
            if (!string.IsNullOrEmpty(opts.GetTableName()))
            {
                api.SetPath(opts.GetTableName());
            }
            else if (!string.IsNullOrEmpty(opts.GetFullName()))
            {
                api.SetPath(this.urlTemplateFactory.Normalize(opts.GetFullName()));
            }

            // The flag is only ever set to true here, so an item that is already wrapped stays
            // wrapped when the options say no.
            if (opts.GetIsEnumerable())
            {
                api.WrapWithArray = opts.GetIsEnumerable();
            }
        }
    }
}
