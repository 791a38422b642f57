/*
 * Takes a path through Watch and exposes a Changed event for handlers.
 */
using System;

namespace App.Extensions
{
    internal interface IFileChangeNotifier
    {
        event EventHandler Changed;

        void Watch(string path);
    }
}
