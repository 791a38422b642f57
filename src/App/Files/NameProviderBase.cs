namespace App.Files
{
    /// <summary>
    /// The name provider that the type formatters read; the registered one also answers as
    /// IKnownTypeRules.
    /// </summary>
    internal interface NameProviderBase
    {
        (string, string) GetGenericBrackets();
    }
}
