/*
 * Wraps XNA storage device and container access in one shared instance that the static members
 * reach through SCIO. InitializeDevice opens the device selector, and its asynchronous callback
 * stores the chosen device. InitializeStorageContainer then opens a container for a title and
 * blocks until it is ready. UseStorageContainer passes that container to a callback under a shared
 * lock. File and directory names are cached in lists so that existence checks can skip the
 * container, and the create and delete helpers keep those lists in step. DeInit tears all of this
 * down, and FinishSave runs DeInit, InitializeDevice and InitializeStorageContainer in that order.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using System.IO;


namespace Prilerel.IO
{
    public class StorageContainerIO
    {
        /// <summary>
        /// The single shared instance; every static member reads and writes this object's fields.
        /// </summary>
        static StorageContainerIO scio = new StorageContainerIO();

        /// <summary>
        /// Lock object taken around container use, device selection and reads of the directory
        /// cache.
        /// </summary>
        object padlock = new object();
        StorageDevice device;

        StorageContainer container;

		/// <summary>
		/// Handed to BeginShowSelector as its state object.
		/// </summary>
		object document = "Where do you want to Save";
        public static StorageContainerIO SCIO
        {
            get
            {
                return scio;
            }
        }
        /// <summary>
        /// Cache of container file names. GetFileNamesFromContainer fills it, and AddFile,
        /// CreateFile, DeleteFile and RemoveDirectory keep it current.
        /// </summary>
        public List<string> Filenames = new List<string>();

        public StorageContainer SC
        {
            get
            {
                return container;
            }
        }
        /// <summary>
        /// Holds the held device's IsConnected value as last seen by DeviceChanged or AsyncDevice,
        /// and is cleared on errors and by DeInit.
        /// </summary>
        bool dirtyDevice;
        /// <summary>
        /// DirtyDevice shows the selector only while this is false; AsyncDevice and DeInit set it
        /// back to false.
        /// </summary>
        bool dirtyContainer;
        /// <summary>
        /// True means Filenames has been filled. CheckFileExists reloads while it is false, and
        /// ResetFilenames sets it false to force a reload.
        /// </summary>
        bool dirtyFilenames;

        /// <summary>
        /// Static failure flag, raised by DeviceChanged when the device is missing or disconnected.
        /// While it is set, UseStorageContainer will not run callbacks.
        /// </summary>
        static bool ioFailure;

        public static bool IOFailure
        {
            get { return ioFailure; }
            private set { ioFailure = value; }
        }

        /// <summary>
        /// Clears the failure flag, and starts the selector under the lock only when no device is
        /// held yet. The device itself arrives later through AsyncDevice.
        /// </summary>
        public static void InitializeDevice()
        {
            IOFailure = false;

            if (SCIO.device == null)
                lock (SCIO.padlock)
                    SCIO.DirtyDevice();
        }

        /// <summary>
        /// Disposes the container, resets the device, caches and flags to their starting values,
        /// and removes the DeviceChanged handler, all under the lock.
        /// </summary>
        public static void DeInit()
        {
            lock (SCIO.padlock)
            {
                if (SCIO.container != null)
                {
                    SCIO.container.Dispose();
                    //Wait til its disposed
                    int loopCount = 3000; //MAX Wait is 30 SECS!
                    // Polls every 10 ms up to 3000 times, about 30 seconds, then stops waiting
                    // even if IsDisposed is still false.
                    while (!SCIO.container.IsDisposed)
                    {
                        if (loopCount <= 0)
                            break;
                        Thread.Sleep(10);
                        loopCount--;
                    }           
                }

                SCIO.container = null;
                SCIO.device = null;


                SCIO.Filenames.Clear();

                SCIO.dirtyFilenames = false;

                IOFailure = false;
                SCIO.dirtyDevice = false;
                SCIO.dirtyContainer = false;

                // Removes the handler that DirtyDevice subscribes each time it runs.
                StorageDevice.DeviceChanged -= DeviceChanged;
            }
        }

        /// <summary>
        /// Runs on any storage device change. With no device held, or when the held device reports
        /// it is not connected, it sets IOFailure.
        /// </summary>
        static void DeviceChanged(object sender, EventArgs e)
        {
            if (StorageContainerIO.SCIO.device == null)
            {
                StorageContainerIO.SCIO.dirtyDevice = false;
                StorageContainerIO.IOFailure = true;
                return;
            }
            StorageContainerIO.SCIO.dirtyDevice = StorageContainerIO.SCIO.device.IsConnected;
            if (!SCIO.dirtyDevice)
                StorageContainerIO.IOFailure = true;
        }

        public static bool DeviceExists
        {
            get
            {
                return (SCIO.device != null);
            }
        }


        public static bool ContainerExists
        {
            get
            {
                return (SCIO.container != null);
            }
        }

        /// <summary>
        /// Runs the callback with the shared instance and the caller's object under the lock and
        /// returns its result. Without a container, or while IOFailure is set, it returns false and
        /// does not call the callback.
        /// </summary>
        public static bool UseStorageContainer(StorageContainerCallBack callBack, object callObject)
        {
            if (SCIO.container != null && (IOFailure == false))
                lock (SCIO.padlock)
                    return callBack(SCIO, callObject);
            return false;
        }

        /// <summary>
        /// Rebuilds storage from scratch: the container and device are dropped, the selector is
        /// shown again, and a container is opened for GlobalHelpers.GameTitle.
        /// </summary>
        public static void FinishSave()
        {
            DeInit();
            InitializeDevice();
            InitializeStorageContainer(GlobalHelpers.GameTitle);
        }

        /// <summary>
        /// Runs only while dirtyContainer is false. It disposes any open container, clears the
        /// device, subscribes DeviceChanged and opens the selector asynchronously; AsyncDevice
        /// receives the result. Any exception clears the device and is logged.
        /// </summary>
        void DirtyDevice()
        {
            try
            {
                if (!this.dirtyContainer)
                {
                    if (this.container != null)
                    {
                        this.container.Dispose();
                        this.container = null;
                    }
                    this.device = null;
                    StorageDevice.DeviceChanged += DeviceChanged;
                    AsyncCallback callback = new AsyncCallback(this.AsyncDevice);
                    this.dirtyContainer = false;
                    StorageDevice.BeginShowSelector(callback, document);
                    dirtyDevice = false;
                    if (device != null)
                    {
                        dirtyDevice = device.IsConnected;
                    }
                }
            }
            catch (Exception e)
            {
                device = null;
                dirtyDevice = false;
                Logger.Log(e);
            }
        }
        /// <summary>
        /// Selector callback. It stores the chosen device, which may be null, disposes any
        /// container opened for an earlier device, releases the wait handle and records whether the
        /// new device is connected.
        /// </summary>
        void AsyncDevice(IAsyncResult result)
        {
            device = StorageDevice.EndShowSelector(result);
            if (device != null && this.container != null)
            {
                this.container.Dispose();
                this.container = null;
            }
            result.AsyncWaitHandle.Close();
            result.AsyncWaitHandle.Dispose();
            result = null;
            this.dirtyContainer = false;
            if (this.device != null)
            {
                this.dirtyDevice = this.device.IsConnected;
                return;
            }
        }

        /// <summary>
        /// Does nothing when no device is held. Otherwise it disposes any open container, then
        /// starts the open and waits on its handle, so the call blocks until the container is
        /// ready. A failure is logged and no container is kept.
        /// </summary>
        public static void InitializeStorageContainer(string gameTitle)
        {
            if (SCIO.device == null)
            {
                return;
            }
            if (SCIO.container != null)
                lock (SCIO.padlock)
                {
                    SCIO.container.Dispose();
                    SCIO.container = null; } lock (SCIO.padlock)
            {
                IAsyncResult result = SCIO.device.BeginOpenContainer(gameTitle, null, null);
                result.AsyncWaitHandle.WaitOne();
                try
                {
                    SCIO.container = SCIO.device.EndOpenContainer(result);
                }
                catch (Exception e)
                {
                    if (SCIO.container != null)
                    {
                        SCIO.container.Dispose();
                        SCIO.container = null;
                    }
                    Logger.Log(e);
                    return;
                }
                finally
                {
                    result.AsyncWaitHandle.Close();
                }
            }
        }

		/// <summary>
		/// Static entry points that forward to the shared instance's startup loaders.
		/// </summary>
		public static List<string> GetDirectoryNamesOnStartup()
		{
			return SCIO.GetDirectoryNames_OnStartup();
		}
		public static void GetFileNamesOnStartup()
		{
			SCIO.GetFileNames_OnStartup();
		}

        /// <summary>
        /// Answers from the Filenames cache and returns false when there is no container. While the
        /// cache is not marked filled it is loaded first; a load that finds no world folder returns
        /// false, so the cache is read again on each call.
        /// </summary>
        public bool CheckFileExists(string filename)
        {
            if (container == null)
                return false;
            
			if (!dirtyFilenames)
				dirtyFilenames = GetFileNamesFromContainer();
            return Filenames.Contains(filename);
        }

        /// <summary>
        /// Loads the file cache once and marks it filled whatever the loader returns; later calls
        /// do nothing until ResetFilenames.
        /// </summary>
        public void GetFileNames_OnStartup()
        {
            if (this.dirtyFilenames)
                return;
            this.GetFileNamesFromContainer();
            this.dirtyFilenames = true;
        }

        /// <summary>
        /// Rebuilds Filenames from the container root, then the folder named by
        /// GlobalHelpers.worldName, then that folder's Network subfolder. For example, worldName A
        /// reads the root, A\ and A\Network\. It returns false, keeping only the root names, when
        /// worldName is null or its folder is missing. It returns true otherwise, even when reading
        /// the Network folder threw.
        /// </summary>
        bool GetFileNamesFromContainer()
        {
            Filenames = new List<string>();
            string[] filenames;

            filenames = container.GetFileNames();
            foreach (string filename in filenames)
                Filenames.Add(filename);

            if (GlobalHelpers.worldName == null) return false;
            if (!container.DirectoryExists(GlobalHelpers.worldName)) return false;
            string worldNamePath = GlobalHelpers.worldName + "\\";

            filenames = container.GetFileNames(worldNamePath);

            foreach (string filename in filenames)
                Filenames.Add(filename);

            string networkPath;

            try
            {
                networkPath = worldNamePath + "Network" + "\\";
                if (container.DirectoryExists(networkPath))
                {
                    filenames = container.GetFileNames(networkPath);

                    foreach (string filename in filenames)
                        Filenames.Add(filename);
                }
            }
            catch (Exception e) { Logger.Log(e); }

            return true;
        }

		/// <summary>
		/// Marks the file cache stale so that the next CheckFileExists reloads it.
		/// </summary>
		public static void ResetFilenames()
		{
			if (StorageContainerIO.SCIO == null)
				return;
			StorageContainerIO.SCIO.dirtyFilenames = false;
		}

        /// <summary>
        /// Records a name in the cache only, without touching the container; a name already present
        /// is not added twice.
        /// </summary>
        public void AddFile(string fileName)
        {
            if (!Filenames.Contains(fileName))
                Filenames.Add(fileName);
        }

        /// <summary>
        /// When the cache says the file exists, it is deleted first and its name removed. A new
        /// file is then created, its name recorded, and the open stream handed to the caller.
        /// </summary>
        public Stream CreateFile(string filename)
        {
            if (this.CheckFileExists(filename))
            {
                SC.DeleteFile(filename);
                Filenames.Remove(filename);
            }
            Stream result = SC.CreateFile(filename);
            Filenames.Add(filename);
            return result;
        }

		#region Folders
		/// <summary>
		/// Directory name cache, filled at startup and extended by AddDirectory, VerifyDirectory
		/// and the top-level CopyDirectory.
		/// </summary>
		List<string> directories = new List<string>();

		/// <summary>
		/// Clears the directory cache, then refills it from the container root under the lock. With
		/// no device or container, or if the read throws, the list comes back empty.
		/// </summary>
		List<string> GetDirectoryNames_OnStartup()
		{
			directories.Clear();
			lock (padlock)
			{
				if (this.device != null && this.container != null)
				{
					try
					{
						string[] results = this.container.GetDirectoryNames();
						foreach (string dir in results)
							directories.Add(dir);
					}
					catch (Exception) { }
				}
			}
			return directories;

		}

		/// <summary>
		/// Returns cached names whose first prefix.Length characters equal prefix. For example,
		/// prefix Wor matches World1 but not Wo, because the shorter name compares unequal.
		/// </summary>
		public List<string> GetDirectoryNames(string prefix)
		{
			List<string> namesFound = new List<string>();
			if (directories == null) return namesFound;

            lock (padlock)
            {
                foreach (var dir in directories)
                {
                    if (string.Compare(dir, 0, prefix, 0, prefix.Length) == 0)
                        namesFound.Add(dir);
                }
            }
			return namesFound;
		}

		#endregion
		#region Delete

		/// <summary>
		/// Changes only the caches and never touches the container. It drops the directory and
		/// every cached file under it, and steps the index back after each removal so that the
		/// entry shifted into place is still checked.
		/// </summary>
		public void RemoveDirectory(string world)
		{
			directories.Remove(world);
			if (Filenames != null)
			{
				string prefix = world + "\\";
				for (int i = 0; i < Filenames.Count; i++)
				{
					if (Filenames[i].StartsWith(prefix))
					{
						Filenames.RemoveAt(i);
						i--;
					}
				}
			}
		}

		/// <summary>
		/// Deletes only names the cache knows. It returns true once the container delete succeeds,
		/// and false when the name is not cached or the delete throws; a thrown delete is logged.
		/// </summary>
		public bool DeleteFile(string filename)
		{
			if (Filenames.Contains(filename))
			{
				try
				{
					SC.DeleteFile(filename);
					Filenames.Remove(filename);

					return true;
				}
				catch (Exception e)
				{
					Logger.Log(e);
				}
			}
			return false;
		}
		public void DeleteDirectory(string directory)
		{
			DeleteDirectory(directory, true);
		}

		/// <summary>
		/// Deletes depth first: each subdirectory recursively, then this folder's files, then the
		/// folder itself, whose failure is logged. Only the top call, with the flag true, updates
		/// the caches through RemoveDirectory.
		/// </summary>
		void DeleteDirectory(string directory, bool shouldRemoveDirectoryFromList)
		{
			string withSlash = directory + "\\";

			//Delete sub dirs
			foreach (var dir in SC.GetDirectoryNames(withSlash))
				DeleteDirectory(dir, false);

			//Delete Files
			foreach (string subFile in SC.GetFileNames(withSlash))
				if (SC.FileExists(subFile))
					SC.DeleteFile(subFile);

			try
			{
				SC.DeleteDirectory(withSlash);
			}
			catch (Exception e)
            {
                Logger.Log(e);
            }

			if (shouldRemoveDirectoryFromList)
				RemoveDirectory(directory);
		}
		#endregion
		#region Copy

		/// <summary>
		/// Copies a directory tree to a new name, doing nothing when the target already exists;
		/// only the top-level copy is added to the directory cache.
		/// </summary>
		public void CopyDirectory(string directory, string copy)
		{
			if (SC.DirectoryExists(copy)) return;

			CopyDirectory(directory, copy, true);
		}

		void CopyDirectory(string directory, string copy, bool shouldAddDirectory)
		{
			SC.CreateDirectory(copy);
			if (shouldAddDirectory)
				AddDirectory(copy);

			// Both paths gain a trailing backslash before the listings and before CopyPath appends
			// each entry's last segment to copy.
			directory += "\\";
			copy += "\\";

			foreach (var file in SC.GetFileNames(directory))
				CopyFile(file, CopyPath(file, copy));

			foreach (var dir in SC.GetDirectoryNames(directory))
				CopyDirectory(dir, CopyPath(dir, copy), false);
		}

		/// <summary>
		/// Streams the source into a new file at copy in 4096-byte chunks until Read returns 0. On
		/// any error it logs and returns false.
		/// </summary>
		bool CopyFile(string copiableFile, string copy)
		{
			try
			{
				using (Stream fileStream = SC.OpenFile(copiableFile,FileMode.Open))
				{
					byte[] buffer = new byte[4096];
					using (Stream newFile = SC.CreateFile(copy))
					{
						int bytesRead;
						while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
							newFile.Write(buffer, 0, bytesRead);
					}
				}
				return true;
			}
			catch (Exception e)
			{
                Logger.Log(e,"ERROR COPY");
				return false;
			}
		}

		/// <summary>
		/// Appends the source's last path segment to copyDir after turning forward slashes into
		/// backslashes. The kept part starts at the separator itself, so a/b.dat yields copyDir
		/// followed by \b.dat; a name with no separator is appended whole.
		/// </summary>
		string CopyPath(string copiableFilePath, string copyDir)
		{
			copiableFilePath = copiableFilePath.Replace('/', '\\');
			int i = copiableFilePath.LastIndexOf('\\');
			if (i == -1) i = 0;

			return copyDir + copiableFilePath.Substring(i);
		}
		#endregion

		/// <summary>
		/// Empties the directory cache under the lock.
		/// </summary>
		public void FlushDirectoryNames()
		{
            lock (padlock)
                directories.Clear();
		}
		public void AddDirectory(string dir)
		{
			directories.Add(dir);
		}
		public bool DirectoryExists(string dir)
		{
			return directories.Contains(dir);
		}

		/// <summary>
		/// Creates the folder in the container and caches its name, unless the name is already
		/// cached or the path is empty.
		/// </summary>
		public void VerifyDirectory(string path)
		{
			if (directories.Contains(path) || path == string.Empty)
				return;

			SC.CreateDirectory(path);
			directories.Add(path);
		}
    }
}
