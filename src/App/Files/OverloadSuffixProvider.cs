/*
 * Picks a suffix that tells a type apart from other entries sharing its file name, path and
 * extended file name. GetOverloadSuffix finds the type's entry among the entry source's columns,
 * collects all entries with the same three keys, and uses the entry's position in that list.
 */
using Annotations;
using App.Extensions;
using System;
using System.Linq;

namespace App.Files
{
    /// <inheritdoc />
    internal class OverloadSuffixProvider : ITypeNameProvider
    {
        private readonly IEntrySource entrySource;
        private readonly TextSink textSink;
        /// <inheritdoc />
        public OverloadSuffixProvider(IEntrySource entrySource, TextSink textSink)
        {
            this.entrySource = entrySource;
            this.textSink = textSink;
        }

        #region Implementation of ITypeNameProvider

        /// <inheritdoc />
        public string GetOverloadSuffix(Type type)
        {
            var enums = entrySource.GetColumns();
            // SingleOrDefault throws when several entries match the type; no match gives an empty
            // suffix.
            var enumData = enums.SingleOrDefault(o => TypeExtensions.IsEquivalentTo(o.TargetType, type));

            if (enumData == null)
                return string.Empty;
            var namespaces = enums.Where(x => x.FileName == enumData.FileName && x.Path == enumData.Path && x.ExtendedFileName == enumData.ExtendedFileName)
                                      .ToList();
            var i = namespaces.FindIndex(x => TypeExtensions.IsEquivalentTo(x.TargetType, type));
            // Example: three matching entries with the type at index 2 gives the sink text
            // followed by 2, while the entry at index 0 gets no suffix.
            var needSuffix = (i > 0 && namespaces.Count > 1);
            var prefixName = textSink.GetText();
            var suffixName = needSuffix ? ($"{prefixName}{i}") : string.Empty;
            if (!needSuffix)
                return string.Empty;
            return suffixName;
        }

        #endregion
    }
}
