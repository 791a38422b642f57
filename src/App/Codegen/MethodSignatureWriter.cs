/*
 * Builds a one-line method signature string of the form name(params): returnType from an operation
 * model and API settings. The constructor rejects a null for each of its three collaborators.
 * BuildMethodSignature gets the parameter text from BuildParameterList, which delegates to the
 * type resolver and keeps only the third item of its tuple, and gets the type name from the return
 * type resolver.
 */
using Abstractions;
using App.Bootstrap;
using System;

namespace App.Codegen
{
    internal class MethodSignatureWriter : ISignatureGenerator
    {
        private readonly ITypeResolver parameterOrganizer;
        private readonly INameGenerator methodNamingService;
        private readonly IReturnTypeResolver returnTypeGenerator;

        public MethodSignatureWriter(
            ITypeResolver parameterOrganizer,
            INameGenerator methodNamingService,
            IReturnTypeResolver returnTypeGenerator)
        {
            this.parameterOrganizer = parameterOrganizer ?? throw new ArgumentNullException(nameof(parameterOrganizer));
            this.methodNamingService = methodNamingService ?? throw new ArgumentNullException(nameof(methodNamingService));
            this.returnTypeGenerator = returnTypeGenerator ?? throw new ArgumentNullException(nameof(returnTypeGenerator));
        }

        public string BuildMethodSignature(OperationModel operation, ApiSettings options)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));
            if (options == null) throw new ArgumentNullException(nameof(options));

            var methodName = operation.GetName() ?? "method";
            var parameters = this.BuildParameterList(operation, options);

            var returnType = this.returnTypeGenerator.GetReturnTypeName(operation);
            // When a wrapper is set, its name wraps the resolved type: wrapper Promise with return
            // type User gives Promise<User>, and with no wrapper the text is just User.
            var returnTypeStr = options.ReturnTypeWrapper != null
                ? $"{options.ReturnTypeWrapper}<{returnType}>"
                : returnType;

            // The async prefix depends on EmitDocComments, not on the wrapper, so a signature can
            // be async without a wrapper or wrapped without async.
            var asyncPrefix = options.EmitDocComments() ? "async " : "";

            // The parameter text comes from GetName on the OperationParameters object returned by
            // BuildParameterList.
            return $"{asyncPrefix}{methodName}({parameters.GetName()}): {returnTypeStr}";
        }

        public OperationParameters BuildParameterList(OperationModel operation, ApiSettings options)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));
            if (options == null) throw new ArgumentNullException(nameof(options));

            // Only the third tuple item is used.
            return this.parameterOrganizer.ResolveTypeName(operation, options).Item3;
        }
    }
}
