// Stands in for XNA 4's Microsoft.Xna.Framework.Storage.StorageDevice, which MonoGame lacks: as XNA
// did on a PC, the device is the user's Personal folder, and a container is a folder under
// <Personal folder>/SavedGames/<game title>/ (see StorageContainer).
using System;
using System.IO;
using System.Reflection;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        /// <summary>
        /// The folder the device stands for: the user's Personal folder, made if missing (on Linux it is
        /// ~/Documents, which .NET names only once it exists). Only tests set another.
        /// </summary>
        internal static string RootPath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

        /// <summary>
        /// Raised when a device is found to have come or gone: here, when the device's folder is
        /// found missing (or back) on opening a container.
        /// </summary>
        public static event EventHandler<EventArgs> DeviceChanged;

        readonly string _rootPath;
        bool _wasConnected;

        StorageDevice(string rootPath)
        {
            _rootPath = rootPath;
            _wasConnected = IsConnected;
        }

        /// <summary>
        /// True while the device's folder exists.
        /// </summary>
        public bool IsConnected
        {
            get { return Directory.Exists(_rootPath); }
        }

        /// <summary>
        /// There is one device, so the selector picks it without asking and completes at once.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new StorageDevice(RootPath), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedAsyncResult)result).Result;
        }

        /// <summary>
        /// Completes at once; EndOpenContainer opens (making it if needed) the container folder
        /// displayName under this game's SavedGames folder. A device found gone or back raises
        /// DeviceChanged first.
        /// </summary>
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            if (IsConnected != _wasConnected)
            {
                _wasConnected = !_wasConnected;
                if (DeviceChanged != null)
                    DeviceChanged(this, EventArgs.Empty);
            }
            return CompletedAsyncResult.Complete(displayName, callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            if (!IsConnected)
                throw new InvalidOperationException("The storage device is not connected: " + _rootPath);
            string displayName = (string)((CompletedAsyncResult)result).Result;
            return new StorageContainer(Path.Combine(_rootPath, "SavedGames", GameTitle, displayName, "AllPlayers"));
        }

        /// <summary>
        /// The game's title, as XNA took it on a PC: the title of the assembly that started.
        /// </summary>
        static string GameTitle
        {
            get
            {
                Assembly game = Assembly.GetEntryAssembly();
                AssemblyTitleAttribute title = game.GetCustomAttribute<AssemblyTitleAttribute>();
                return title != null ? title.Title : game.GetName().Name;
            }
        }
    }
}
