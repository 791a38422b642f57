/*
 * Gives a name string for a type through GetTypeName.
 */
using System;

namespace App.Extensions
{
    internal interface IMemberSizer
    {
        string GetTypeName(Type type);
    }
}
