/*
 * Resolves the arguments for one parameter of a type, picked by index.
 */
using System;
using Annotations;

namespace App.Extensions
{
    internal interface IArgumentResolver
    {
        InstanceCreationResult ResolveArguments(Type schema, int parameterIndex);
    }
}
