/*
 * Holds one generated output file as a read-only record: the source type, file name, target folder
 * and text are set once by the constructor and read back through the getter methods.
 */
using System;
using JetBrains.Annotations;

namespace Annotations
{
    [PublicAPI]
    internal class GeneratedFile
    {
        private readonly Type _type;
        private readonly string _fileName;
        private readonly string _targetPath;
        [NotNull]
        private readonly string _contents;

        internal GeneratedFile(Type type, string fileName, string targetPath, string contents)
        {
            _type = type;
            _fileName = fileName;
            _targetPath = targetPath;
            _contents = contents;
        }

        [PublicAPI]
        [System.Runtime.CompilerServices.SpecialName]
        public Type GetSourceType() => _type;

        [PublicAPI]
        [System.Runtime.CompilerServices.SpecialName]
        public string GetFileName() => _fileName;
        
        /// <summary>
        /// Returns the target path given to the constructor; SourceTextGenerator puts it before the
        /// file name, joined by a slash, in each file header.
        /// </summary>
        [PublicAPI]
        [System.Runtime.CompilerServices.SpecialName]
        public string GetFolder() => _targetPath;
        
        [PublicAPI]
        [System.Runtime.CompilerServices.SpecialName]
        public string GetContent() => _contents;
    }
}
