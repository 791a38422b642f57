using System;

namespace Annotations
{
    /// <summary>
    /// The types that map straight to a TypeScript type (string, number, boolean, Date, any) and the
    /// brackets used to write collections and dictionaries.
    /// </summary>
    internal interface IKnownTypeRules
    {
        bool IsKnownType(Type type);

        string GetTypeName(Type type);

        bool RequiresInitialization(Type type);

        bool IsNumeric(Type type);

        (string, string) GetCollectionBrackets();

        (string, string) GetDictionaryBrackets();

        string GetDictionarySeparator();

        (string, string) GetGenericBrackets();
    }
}
