/*
 * Supplies a type-name string for members: the formatter's indentation at level one. The type
 * argument does not affect the result, so every call with the same formatter yields the same
 * string.
 */
using Annotations;
using App.Extensions;

namespace App.Files
{
    internal class TypeNameProvider : IMemberSizer
    {
        private readonly IConstructorLookup _constructorLookup;
        private readonly ITypeDescriptorProvider _typeDescriptorProvider;
        private readonly FormatterBase _tabulationFormatter;

        public TypeNameProvider(IConstructorLookup constructorLookup, ITypeDescriptorProvider typeDescriptorProvider, FormatterBase tabulationFormatter)
        {
            _constructorLookup = constructorLookup;
            _typeDescriptorProvider = typeDescriptorProvider;
            _tabulationFormatter = tabulationFormatter;
        }

        public string GetTypeName(System.Type type)
        {
            int indentLevel = 1;
            return _tabulationFormatter.Indent(indentLevel);
        }
    }
}
