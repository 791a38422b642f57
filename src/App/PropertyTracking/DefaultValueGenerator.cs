/*
 * Produces sample values by type. With hasDefaultValue set, it returns a default-like value: null,
 * 0, false, MinValue, or enum 0. Without it, it returns a non-default one: 1, true, random bytes,
 * a later tick, or an unused char. DateTime and char results are recorded in instance lists, so
 * successive calls return distinct values until Reset clears them. Types it does not handle give
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking;

class DefaultValueGenerator : IValueGenerator
{
    private readonly IKnownTypeRules _knownTypeRules;

    public DefaultValueGenerator(IKnownTypeRules knownTypeRules)
    {
        _knownTypeRules = knownTypeRules;
    }

    public object? GenerateValue(Type type, bool hasDefaultValue)
    {
        // Strings always get fresh GUID text, whatever hasDefaultValue says.
        if (type == typeof(string))
            return Guid.NewGuid().ToString();
        else if (type == typeof(object))
            return hasDefaultValue ? null : new object { };

        var underlyingType = Nullable.GetUnderlyingType(type);
        if (hasDefaultValue)
        {
            // When a default is requested, nullable value types and byte arrays yield null before
            // any other rule applies.
            if (underlyingType != null || type == typeof(byte[]))
                return null;

            if (_knownTypeRules.IsNumeric(type))
                return GetNeverExistValue(type, 0);
            else if (IsKind(type, typeof(bool)))
                return false;
        }
        else
        {
            // Without a default, nullable types are unwrapped, so int? gets the same typed 1 as
            // int.
            if (underlyingType != null)
                type = underlyingType;

            if (_knownTypeRules.IsNumeric(type))
                return GetNeverExistValue(type, 1);
            else if (IsKind(type, typeof(bool)))
                return true;
            else if (IsKind(type, typeof(byte[])))
                return Encoding.UTF8.GetBytes(Guid.NewGuid().ToString());
        }

        if (type == typeof(DateTime) || type == typeof(DateTime?))
        {
            if (hasDefaultValue)
                return DateTime.MinValue;

            // Each call moves one tick past the last stored value: the first call gives MinValue
            // plus 1 tick, the second MinValue plus 2 ticks, and so on.
            var next = this.UsedDateTimeValues.Any()
                ? this.UsedDateTimeValues.Last().AddTicks(1)
                : DateTime.MinValue.AddTicks(1);
            this.UsedDateTimeValues.Add(next);
            return next;
        }
        else if (type == typeof(DateTimeOffset))
        {
            return !hasDefaultValue ? DateTimeOffset.MinValue.Add(TimeSpan.FromTicks(1)) : DateTimeOffset.MinValue;
        }
        else if (type == typeof(char) || underlyingType == typeof(char))
        {
            for (var i = 0; i <= char.MaxValue; i++)
            {
                var charValue = Convert.ToChar(i);
                if (this.UsedCharValues.Contains(charValue))
                    continue;
                this.UsedCharValues.Add(charValue);
                return charValue;
            }
            // Once all 65536 chars have been issued, the last one in the list is returned again.
            return this.UsedCharValues.Last();
        }
        else if (type == typeof(Guid))
        {
            return Guid.NewGuid();
        }
        else if (type.IsEnum)
        {
            // Returns enum value 0 or 1 even if the enum defines no member with that value.
            return Enum.ToObject(type, hasDefaultValue ? 0 : 1);
        }
        return null;
    }

    private static bool IsKind(Type type, params Type[] types)
    {
        return types.Any(a => type == a);
    }

    /// <summary>
    /// Parses the text of hasValue as the matched numeric type, turning 0 or 1 into a correctly
    /// typed boxed number such as 1L for long. Types not listed give null.
    /// </summary>
    private static object? GetNeverExistValue(Type type, object hasValue)
    {
        var hasValueString = hasValue?.ToString() ?? "";
        var usedType = Nullable.GetUnderlyingType(type) ?? type;

        if (usedType == typeof(int))
            return int.Parse(hasValueString);
        if (usedType == typeof(short))
            return short.Parse(hasValueString);
        if (usedType == typeof(long))
            return long.Parse(hasValueString);
        if (usedType == typeof(uint))
            return uint.Parse(hasValueString);
        if (usedType == typeof(byte))
            return byte.Parse(hasValueString);
        if (usedType == typeof(ushort))
            return ushort.Parse(hasValueString);
        if (usedType == typeof(ulong))
            return ulong.Parse(hasValueString);
        if (usedType == typeof(float))
            return float.Parse(hasValueString);
        if (usedType == typeof(sbyte))
            return sbyte.Parse(hasValueString);
        if (usedType == typeof(double))
            return double.Parse(hasValueString);
        if (usedType == typeof(decimal))
            return decimal.Parse(hasValueString);
        return null;
    }

    /// <summary>
    /// Clears both used-value lists, so DateTime and char sequences start again from their first
    /// values.
    /// </summary>
    public void Reset()
    {
        this.UsedDateTimeValues.Clear();
        this.UsedCharValues.Clear();
    }

    private readonly List<DateTime> UsedDateTimeValues = new List<DateTime>();
    private readonly List<char> UsedCharValues = new List<char>();
}
