/*
 * Supplies two separate lists: type names as strings, and the types themselves.
 */
using System;
using System.Collections.Generic;

namespace App.Extensions
{
    internal interface IAliasSource
    {
        List<string> GetTypeNames();

        List<Type> GetTypes();
    }
}
