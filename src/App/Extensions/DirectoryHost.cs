/*
 * An interface with no members, usable only as a type marker.
 */
namespace App.Extensions
{
    internal interface DirectoryHost
    {
    }
}
