using System;
using System.Collections.Generic;

namespace App.Extensions;

///<summary>
///扩展
///</summary>
static class TypeExtensions {
    /// <summary>
    /// Counts two types as equal when they are the same, when one is a ItemSink whose UnderlyingType
    /// is the other, or when both are ItemSinks with the same UnderlyingType.
    /// </summary>
    public static bool IsEquivalentTo(this Type sourceType, Type newType) {
        if (sourceType == newType) {
            return true;
        }
        if (sourceType is ItemSink sourceTypingData && sourceTypingData.UnderlyingType == newType) {
            return true;
        }
        if (newType is ItemSink targetTypeTypingData && targetTypeTypingData.UnderlyingType == sourceType) {
            return true;
        }
        if (sourceType is ItemSink && newType is ItemSink targetTypingData && ((ItemSink)sourceType).UnderlyingType == targetTypingData.UnderlyingType) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only for Nullable&lt;T&gt;; reference types give false.
    /// </summary>
    public static bool IsNullableType(this Type type) {
        return Nullable.GetUnderlyingType(type) != null;
    }

    /// <summary>
    /// Matches only these four generic definitions; arrays, dictionaries, sets and subclasses of
    /// List&lt;T&gt; give false.
    /// </summary>
    public static bool IsGenericCollection(this Type type) {
        if (!type.IsGenericType) {
            return false;
        }
        var genericType = type.GetGenericTypeDefinition();
        return genericType == typeof(List<>)
            || genericType == typeof(IEnumerable<>)
            || genericType == typeof(ICollection<>)
            || genericType == typeof(IList<>);
    }
}
