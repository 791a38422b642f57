/*
 * Turns one CodeItem model into a string through a single method.
 */
using App.Extensions;

namespace Annotations
{
    internal interface INameProvider
    {
        string WriteSourceFile(CodeItem model);
    }
}
