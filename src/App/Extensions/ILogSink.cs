/*
 * Gives names for types (resolved, registered, indexed or by convention), and keeps groups of
 * generic types that can be registered, checked and cleared.
 */
using System;
using System.Collections.Generic;

namespace App.Extensions
{
    internal interface ILogSink
    {
        string ResolveTypeName(Type type);

        string ResolveRegisteredName(Type type);

        string GenerateIndexedName(Type type);

        bool IsGenericRegistered(Type type);

        void RegisterGenericGroup(IEnumerable<Type> types);

        void ClearGenericGroups();

        string GetConventionName(Type type);
    }
}
