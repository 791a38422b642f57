using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;
using Builders;

namespace App.Files
{
    internal class ItemResolver : IApiReader
    {
        private readonly ContextRegistration swaggerDocumentRetriever;
        private readonly IOperationProcessor operationProcessor;
        private readonly IUrlTemplateFactory urlTemplateFactory;

        public ItemResolver(
            ContextRegistration swaggerDocumentRetriever,
            IOperationProcessor operationProcessor,
            IUrlTemplateFactory urlTemplateFactory)
        {
            this.swaggerDocumentRetriever = swaggerDocumentRetriever;
            this.operationProcessor        = operationProcessor;
            this.urlTemplateFactory = urlTemplateFactory;
        }

        public List<CodeItem> ResolveAll()
        {
            var swaggerOperations = this.swaggerDocumentRetriever.RetrieveSwaggerOperations();

            // The list returned holds every path, including entries that need no generating; those
            // come back unchanged.
            var apis = swaggerOperations.SelectMany(d => d.Paths).ToList();
            foreach (var api in apis.Where(d=>d.IsCodeGenerationRequired()))
            {
                this.ProcessApi(api);
            }

            return apis;
        }

        private void ProcessApi(CodeItem api)
        {
            // Summaries are left unsanitized here.
            var method = new ItemOptions(api.operationName, api.method, sanitizeSummary: false);
            var opts = new ItemResolution(api.operation, new ItemSink(method));
            opts.OperationName = api.operationName;
            opts.MethodName = api.method;
            this.operationProcessor.ProcessOperation(method, opts);

            // The return type falls back to the operation name when the processor reports none.
            if (!string.IsNullOrEmpty(opts.ReturnTypeName))
            {
                api.typescriptReturnType = opts.ReturnTypeName;
            }
            else
            {
                api.typescriptReturnType = api.operationName;
            }

            // A wrapper name wins. Otherwise the sanitized return type is used. If both are empty,
            // the existing wrapped type name is kept.
            if (!string.IsNullOrEmpty(opts.WrapperTypeName))
            {
                api.wrappedTypeName = opts.WrapperTypeName;
            }
            else if (!string.IsNullOrEmpty(opts.ReturnTypeName))
            {
                api.wrappedTypeName = this.urlTemplateFactory.SanitizeType(opts.ReturnTypeName);
            }

            // The array flag is written only for enumerable results, so other entries keep
            // whatever value they already had.
            if (opts.IsEnumerable)
            {
                api.wrapWithArray = opts.WrapWithArray;
            }
        }
    }
}
