/*
 * Declares covariant Add overloads taking a name, optionally with types or a configure callback,
 * or a descriptor, each returning T.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace Builders
{
  internal interface IFilterSink<out T>
  {
    T Add(string name);

    T Add(string name, params string[] types);

    T Add(TypeDescriptor descriptor);

    T Add(string name, IEnumerable<ITypeReference> references);

    T Add(string name, IEnumerable<Type> types);

    T Add(string name, Action<IValueWriter> configure);
  }
}
