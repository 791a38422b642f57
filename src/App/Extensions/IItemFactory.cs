/*
 * Turns one CodeItem into one ArtifactItem per call.
 */
namespace App.Extensions
{
    internal interface IItemFactory
    {
        ArtifactItem CreateItem(CodeItem openApiOperations);
    }
}
