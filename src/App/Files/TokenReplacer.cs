/*
 * Replaces template placeholders with type names. When the input is empty or lacks the
 * placeholder, it is returned unchanged.
 */
using App.Extensions;

namespace App.Files
{
    internal class TokenReplacer : IMemberTransformer
    {
        private readonly ITypeNameProvider _fileProvider;

        public TokenReplacer(ITypeNameProvider fileProvider)
        {
            _fileProvider = fileProvider;
        }

        public string ReplaceClassTypeName(string input, System.Type type)
        {
            const string typeNamePlaceholder = "$EvteNia.Class.TypeName";

            if (string.IsNullOrEmpty(input) || !input.Contains(typeNamePlaceholder))
            {
                return input;
            }

            var typeNamespace = _fileProvider.GetOverloadSuffix(type);
            // The class name is the CLR Name followed by whatever suffix GetOverloadSuffix returns
            // for the type.
            var typeName = type.Name + typeNamespace;

            return input.Replace(typeNamePlaceholder, typeName);
        }

        public string ReplaceCustomFileTypeName(string input, CodeItem schema)
        {
            const string typeNamePlaceholder = "$EvteNia.CustomFile.TypeName";

            if (string.IsNullOrEmpty(input) || !input.Contains(typeNamePlaceholder))
            {
                return input;
            }

            // If the item is not custom or has no reference name, the placeholder stays in the
            // text rather than being replaced with an empty string.
            if (!schema.IsCustom() || string.IsNullOrEmpty(schema.GetCustomReferenceTypeName()))
            {
                return input;
            }

            return input.Replace(typeNamePlaceholder, schema.GetCustomReferenceTypeName());
        }
    }
}
