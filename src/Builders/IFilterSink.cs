#nullable enable
using System;
using System.Collections.Generic;

namespace Builders
{
  /// <summary>
  /// T is covariant, so it may only be returned. A sink of a derived type can serve as a sink of
  /// its base.
  /// </summary>
  internal interface IFilterSink<out T>
  {
    T Resolve(string name);

    T Resolve(string name, params string[] types);

    T Resolve(TypeDescriptor descriptor);

    T Resolve(string name, IEnumerable<ITypeReference> references);

    T Resolve(string name, IEnumerable<Type> types);

    T Resolve(string name, Action<IValueWriter> configure);
  }
}
