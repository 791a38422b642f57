using Abstractions;

namespace App.Codegen
{
    /// <summary>
    /// Writes how a generated method reads a parameter out of its options object. The object is
    /// optional when none of its members is required, and is then read through "options?.".
    /// </summary>
    internal static class ParameterPathFormatter
    {
        /// <summary>
        /// "?" for an optional options object, otherwise empty. OperationSignatureBuilder counts
        /// the required grouped entry in RequiredCount.
        /// </summary>
        public static string GetOptionsSuffix(OperationParameters parameters)
        {
            return parameters.GetIsGrouped() && parameters.GetRequiredCount() == 0 ? "?" : "";
        }

        /// <summary>
        /// The expression that reads one member of the options object, e.g. "options.petId" or
        /// "options?.limit".
        /// </summary>
        public static string FormatAccessor(string propertyName, OperationParameters parameters)
        {
            return "options" + GetOptionsSuffix(parameters) + "." + propertyName;
        }
    }
}
