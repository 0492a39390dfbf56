using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using Prilerel;
using Prilerel.IO;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Saved games through StorageContainerIO, over the Storage replacement in a folder of its own.
    /// </summary>
    public class StorageTests : IDisposable
    {
        readonly string _personal = StorageDevice.RootPath;
        readonly string _root = Path.Combine(Path.GetTempPath(), "StorageTests-" + Guid.NewGuid().ToString("N"));

        public StorageTests()
        {
            Directory.CreateDirectory(_root);
            StorageDevice.RootPath = _root;
            StorageContainerIO.InitializeDevice();
        }

        /// <summary>
        /// As the game starts: the container opens and its world folders are listed.
        /// </summary>
        static void Open()
        {
            StorageContainerIO.InitializeStorageContainer("Xenominer");
            StorageContainerIO.GetDirectoryNamesOnStartup();
        }

        public void Dispose()
        {
            StorageContainerIO.DeInit();
            StorageDevice.RootPath = _personal;
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        static bool Save(StorageContainerIO sc, object path)
        {
            sc.VerifyDirectory("World1");
            using (Stream stream = sc.CreateFile((string)path))
                stream.WriteByte(42);
            return true;
        }

        static int ReadBack(string path)
        {
            using (Stream stream = StorageContainerIO.SCIO.SC.OpenFile(path, FileMode.Open))
                return stream.ReadByte();
        }

        [Fact]
        public void WorldFolderIsListedAndItsFileReadsBack()
        {
            Open();
            Assert.True(StorageContainerIO.UseStorageContainer(Save, "World1\\VLock.xm"));

            Assert.Equal(new[] { "World1" }, StorageContainerIO.GetDirectoryNamesOnStartup());
            GlobalHelpers.worldName = "World1";
            StorageContainerIO.ResetFilenames();
            Assert.True(StorageContainerIO.SCIO.CheckFileExists("World1\\VLock.xm"));
            Assert.Equal(42, ReadBack("World1\\VLock.xm"));

            // Saved over, then deleted: the listing no longer names it.
            Assert.True(StorageContainerIO.UseStorageContainer(Save, "World1\\VLock.xm"));
            Assert.True(StorageContainerIO.SCIO.DeleteFile("World1\\VLock.xm"));
            Assert.False(StorageContainerIO.SCIO.CheckFileExists("World1\\VLock.xm"));
        }

        [Fact]
        public void CopiedWorldKeepsItsFilesAfterTheOriginalIsDeleted()
        {
            Open();
            StorageContainerIO.SCIO.SC.CreateDirectory("World1\\Network");
            StorageContainerIO.UseStorageContainer(Save, "World1\\Network\\Host.xm");

            StorageContainerIO.SCIO.CopyDirectory("World1", "World2");
            StorageContainerIO.SCIO.DeleteDirectory("World1");

            Assert.Equal(new[] { "World2" }, StorageContainerIO.SCIO.GetDirectoryNames("World"));
            Assert.Equal(new[] { "World2" }, StorageContainerIO.SCIO.SC.GetDirectoryNames());
            Assert.Equal(42, ReadBack("World2\\Network\\Host.xm"));
        }

        [Fact]
        public void DeviceGoneBeforeTheContainerOpensSetsIOFailure()
        {
            Directory.Delete(_root);
            StorageContainerIO.InitializeStorageContainer("Xenominer");

            Assert.True(StorageContainerIO.IOFailure);
            Assert.False(StorageContainerIO.ContainerExists);
            Assert.False(StorageContainerIO.UseStorageContainer(Save, "World1\\VLock.xm"));
        }
    }
}
