/*
 * Fluent writer that records each name with its length in the index orders of the ItemResolution
 * it wraps.
 */
using Builders;

namespace App.PropertyTracking;

internal class LengthBuilder(ItemResolution builder) : ValueWriter
{
    private readonly ItemResolution _builder = builder;

    public ValueWriter Order(string name, int length)
    {
        _builder.GetIndexOrders().Add(name, length);
        return this;
    }
}
