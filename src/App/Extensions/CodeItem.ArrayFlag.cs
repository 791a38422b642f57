namespace App.Extensions
{
    internal partial class CodeItem
    {
        /// <summary>
        /// Set when the item's configured result is enumerable, so its type is written as an array.
        /// </summary>
        public bool WrapWithArray { get; set; }
    }
}
