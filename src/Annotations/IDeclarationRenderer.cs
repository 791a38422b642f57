/*
 * Declares rendering of one CodeItem model into a single string.
 */
using App.Extensions;

namespace Annotations
{
    internal interface IDeclarationRenderer
    {
        string Render(CodeItem model);
    }
}
