using App.Extensions;
using System;

namespace App.Files
{

    /// <inheritdoc />
    internal class FileChangeNotifier : IFileChangeNotifier
    {
        /// <inheritdoc />
        public event EventHandler Changed;

        /// <inheritdoc />
        public void Watch(string path)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(path);
            string directory = file.Directory?.FullName;
            string name = file.Name;
            // A path whose FileInfo has no directory is ignored, and nothing is watched.
            if (directory != null)
            {
                Watcher.Path = directory;
                Watcher.Filter = name;
                // Created is handled as well as Changed, so a file that appears after Watch also
                // raises Changed.
                Watcher.Created -= OnFileChanged;
                Watcher.Changed -= OnFileChanged;
                Watcher.Created += OnFileChanged;
                Watcher.Changed += OnFileChanged;
                Watcher.EnableRaisingEvents = true;
            }
        }

        private void OnFileChanged(object sender, System.IO.FileSystemEventArgs e)
        {
            // Handlers get no path or change kind, only EventArgs.Empty.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each instance has its own watcher. Each Watch call repoints it and keeps a single
        /// subscription to the handlers, so OnFileChanged runs once per event.
        /// </summary>
        private readonly System.IO.FileSystemWatcher Watcher = new System.IO.FileSystemWatcher();
    }

}
