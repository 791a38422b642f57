#nullable enable
using System;
using System.Linq;
using Abstractions;
using App.Bootstrap;
using App.Codegen;
using Builders;

namespace Schema.Fluent
{
    /// <summary>
    /// Answers whether an operation refers to other types and forwards registration to the
    /// reference service.
    /// </summary>
    internal class TemplateReferenceAdapter : TemplateBase, ITemplateAware
    {
        private readonly ITemplateReferenceService templateReferenceService;

        public TemplateReferenceAdapter(ITemplateReferenceService templateReferenceService)
        {
            // Fails at construction, so later calls never meet a missing service.
            this.templateReferenceService = templateReferenceService ?? throw new ArgumentNullException(nameof(templateReferenceService));
        }

        /// <inheritdoc />
        public void Register(OperationModel operation, IValueWriter writer)
        {
            // A null operation or writer is ignored silently rather than throwing.
            if (operation == null || writer == null)
            {
                return;
            }

            templateReferenceService.__nabfbd10daf8965c8860b3582(operation, writer);
        }

        /// <inheritdoc />
        public bool HasDirectReference(OperationModel operation)
        {
            if (operation == null)
            {
                return false;
            }

            // A null parameter collection counts as having no referencing parameter.
            var parameters = operation.emf();
            var list = parameters != null && parameters.Any(a => a.enj() != null);

            // Any one of the three members being non-null counts; a null emg() gives false for all
            // three.
            var reference = operation.emg()?.epx() != null
                || operation.emg()?.epy() != null
                || operation.emg()?.epz() != null;

            return list | reference;
        }

        /// <inheritdoc />
        public bool HasUnionReference(OperationModel operation)
        {
            if (operation == null)
            {
                return false;
            }

            var parameters = operation.emf();
            // A union is recognised only by the text " | " with surrounding spaces, so "A | B"
            // matches but "A|B" does not.
            var list = parameters != null && parameters.Any(a => a.enj() != null && a.enj().__nabfbd10daf8965c8860b3582().auw().Contains(" | "));
            // Only epx() is examined for a union, whereas the direct check also looks at epy() and
            // epz().
            var reference = operation.emg()?.epx() != null && operation.emg().epx().__nabfbd10daf8965c8860b3582().auw().Contains(" | ");

            return list | reference;
        }

        /// <inheritdoc />
        public bool HasAnyReference(OperationModel operation)
        {
            // The union check is skipped once a direct reference is found.
            return HasDirectReference(operation) || HasUnionReference(operation);
        }

        /// <inheritdoc />
        public bool HasOnlyUnionReference(OperationModel operation)
        {
            return HasUnionReference(operation) && !HasDirectReference(operation);
        }

        /// <inheritdoc />
        public void RegisterTyped<T>(OperationModel operation, IFilterSink<T> sink)
        {
        }
    }
}
