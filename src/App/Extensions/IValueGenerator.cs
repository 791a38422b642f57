using System;

namespace App.Extensions
{
    /// <summary>
    /// Gives sample values for generated objects; Reset clears what a run has used.
    /// </summary>
    internal interface IValueGenerator
    {
        object? GenerateValue(Type type, bool hasDefaultValue);

        void Reset();
    }
}
