namespace Abstractions
{
    /// <summary>
    /// What an <see cref="ITypeReference"/> holds: literal text, a reference to a declared type,
    /// a CLR type, an extension result, or an array (element in Parent) or dictionary (value in
    /// Child) built from another reference.
    /// </summary>
    internal enum TypeReferenceKind
    {
        Literal,
        Reference,
        ClrType,
        Extension,
        Array,
        Dictionary
    }
}
