// Stands in for XNA 4's Microsoft.Xna.Framework.Storage.StorageContainer, which MonoGame lacks: as XNA
// did on a PC, a container is a real folder, <Personal folder>/SavedGames/<game title>/<container
// name>/, its files under AllPlayers/. Names inside it are relative to that folder and written with
// backslashes, as on Windows; the names it lists come back the same way.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        readonly string _path;

        internal StorageContainer(string path)
        {
            _path = path;
            Directory.CreateDirectory(_path);
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }

        #region Files

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(FullPath(file), fileMode);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(FullPath(file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(FullPath(file));
        }

        public bool FileExists(string file)
        {
            return File.Exists(FullPath(file));
        }

        public string[] GetFileNames()
        {
            return GetFileNames("*");
        }

        /// <summary>
        /// searchPattern is a folder and a name pattern: "World\\" lists World's files,
        /// "World\\*.xm" those ending .xm; each comes back as "World\\name".
        /// </summary>
        public string[] GetFileNames(string searchPattern)
        {
            string folder, pattern;
            Split(searchPattern, out folder, out pattern);
            return Directory.GetFiles(FullPath(folder), pattern).Select(ContainerName).ToArray();
        }

        #endregion

        #region Folders

        public void CreateDirectory(string directory)
        {
            Directory.CreateDirectory(FullPath(directory));
        }

        public bool DirectoryExists(string directory)
        {
            return Directory.Exists(FullPath(directory));
        }

        /// <summary>
        /// The folder must be empty.
        /// </summary>
        public void DeleteDirectory(string directory)
        {
            Directory.Delete(FullPath(directory));
        }

        public string[] GetDirectoryNames()
        {
            return GetDirectoryNames("*");
        }

        /// <summary>
        /// As GetFileNames, for the folders.
        /// </summary>
        public string[] GetDirectoryNames(string searchPattern)
        {
            string folder, pattern;
            Split(searchPattern, out folder, out pattern);
            return Directory.GetDirectories(FullPath(folder), pattern).Select(ContainerName).ToArray();
        }

        #endregion

        /// <summary>
        /// The real path of a name in this container.
        /// </summary>
        string FullPath(string name)
        {
            return _path + Path.DirectorySeparatorChar + name.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// A real path under this container as the container names it.
        /// </summary>
        string ContainerName(string fullPath)
        {
            return fullPath.Substring(_path.Length + 1).Replace(Path.DirectorySeparatorChar, '\\');
        }

        /// <summary>
        /// Splits at the last separator; an empty name pattern matches every name.
        /// </summary>
        static void Split(string searchPattern, out string folder, out string pattern)
        {
            int i = searchPattern.Replace('/', '\\').LastIndexOf('\\');
            folder = i < 0 ? string.Empty : searchPattern.Substring(0, i);
            pattern = searchPattern.Substring(i + 1);
            if (pattern.Length == 0)
                pattern = "*";
        }
    }
}
