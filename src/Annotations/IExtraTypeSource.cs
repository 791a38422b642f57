/*
 * Declares one call, taking no input, that returns a list of CodeItem models.
 */
using System.Collections.Generic;
using App.Extensions;

namespace Annotations
{
    internal interface IExtraTypeSource
    {
        List<CodeItem> ResolveAll();
    }
}
