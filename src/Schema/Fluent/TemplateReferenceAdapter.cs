/*
 * Classifies an operation's type references, taken from its parameters' value types and its return
 * type, and passes annotation on to an injected reference service. A type name containing " | "
 * marks a union. The direct, union and only-union checks each join a parameter test to a
 * return-type test. A null operation gives false, or no action in Register.
 */
#nullable enable
using System;
using System.Linq;
using Abstractions;
using App.Bootstrap;
using App.Codegen;
using Builders;

namespace Schema.Fluent
{
    internal class TemplateReferenceAdapter : TemplateBase, ITemplateAware
    {
        private readonly ITemplateReferenceService templateReferenceService;

        public TemplateReferenceAdapter(ITemplateReferenceService templateReferenceService)
        {
            // The service is required because Register calls it on every non-null operation and
            // writer.
            this.templateReferenceService = templateReferenceService ?? throw new ArgumentNullException(nameof(templateReferenceService));
        }

        /// <inheritdoc />
        public void Register(OperationModel operation, IValueWriter writer)
        {
            // A null operation or writer returns quietly instead of throwing.
            if (operation == null || writer == null)
            {
                return;
            }

            templateReferenceService.AnnotateOperation(operation, writer);
        }

        /// <inheritdoc />
        public bool HasDirectReference(OperationModel operation)
        {
            if (operation == null)
            {
                return false;
            }

            var parameters = operation.GetParameters();
            // True when at least one parameter has a non-null value type; a null parameter
            // collection gives false.
            var list = parameters != null && parameters.Any(a => a.GetValueType() != null);

            // Any one of the three members being non-null counts; a null GetReturnType() gives false for all
            // three.
            var reference = operation.GetReturnType()?.GetTemplateType() != null
                || operation.GetReturnType()?.GetInterfaceType() != null
                || operation.GetReturnType()?.GetSystemType() != null;

            // Both operands are already computed bools, so the non-short-circuit | gives the same
            // result as ||.
            return list | reference;
        }

        /// <inheritdoc />
        public bool HasUnionReference(OperationModel operation)
        {
            if (operation == null)
            {
                return false;
            }

            var parameters = operation.GetParameters();
            // Example: a value type named "A | B" counts as a union, while one named "A" does not.
            var list = parameters != null && parameters.Any(a => a.GetValueType() != null && a.GetValueType().Name.Contains(" | "));
            // Only GetTemplateType() is examined for a union, whereas the direct check also looks at
            // the interface and system types.
            var reference = operation.GetReturnType()?.GetTemplateType() != null && operation.GetReturnType().GetTemplateType().Name.Contains(" | ");

            return list | reference;
        }

        /// <inheritdoc />
        public bool HasAnyReference(OperationModel operation)
        {
            // A null operation makes both checks return false.
            return HasDirectReference(operation) || HasUnionReference(operation);
        }

        /// <inheritdoc />
        public bool HasOnlyUnionReference(OperationModel operation)
        {
            if (operation == null)
            {
                return false;
            }

            var parameters = operation.GetParameters();
            // Here list and reference detect any non-union reference, so the result is true only
            // when a union exists and nothing else is referenced. Example: return template type "A
            // | B" with no parameters gives true, while adding a parameter typed "C" makes it
            // false.
            var list = parameters != null && parameters.Any(a => a.GetValueType() != null && !a.GetValueType().Name.Contains(" | "));
            var reference = (operation.GetReturnType()?.GetTemplateType() != null && !operation.GetReturnType().GetTemplateType().Name.Contains(" | "))
                || operation.GetReturnType()?.GetInterfaceType() != null
                || operation.GetReturnType()?.GetSystemType() != null;

            return HasUnionReference(operation) && !(list | reference);
        }

        /// <inheritdoc />
        public void RegisterTyped<T>(OperationModel operation, IFilterSink<T> sink)
        {
        }
    }
}
