using System;
using System.IO;
using Prilerel.IO;

namespace SpaceMiner
{
    /// <summary>
    /// Hands out game ids from a counter stored in the "GameInfo" file.
    /// </summary>
    public class GameIO
    {
        // Fields
        private static bool bool_0 = false;
        private static uint uint_0;

        // Methods
        public static uint GetId()
        {
            StorageContainerIO.UseStorageContainer(new StorageContainerCallBack(GameIO.smethod_0), null);
            // Busy-waits until the storage callback has run. bool_0 is never cleared here, so only
            // the first call waits.
            while (!bool_0)
            {
            }
            return uint_0;
        }

        /// <summary>
        /// Returns the stored value and writes value + 1. With no file the id is 1 and 2 is stored;
        /// a file holding 7 gives id 7 and stores 8. The value 4294967295 stores 0.
        /// </summary>
        private static bool smethod_0(StorageContainerIO storageContainerIO_0, object object_0)
        {
            try
            {
                uint_0 = 1;

                if (storageContainerIO_0.CheckFileExists("GameInfo"))
                {
                    byte[] buffer = new byte[4];
                    using (Stream stream = storageContainerIO_0.SC.OpenFile("GameInfo", FileMode.Open))
                    {
                        stream.Read(buffer, 0, 4);
                        uint_0 = BitConverter.ToUInt32(buffer, 0);
                    }
                    using (Stream stream2 = storageContainerIO_0.SC.OpenFile("GameInfo", FileMode.OpenOrCreate))
                    {
                        stream2.Write(BitConverter.GetBytes(uint_0 + 1), 0, 4);
                    }
                }
                else
                {
                    using (Stream stream3 = storageContainerIO_0.SC.OpenFile("GameInfo", FileMode.OpenOrCreate))
                    {
                        stream3.Write(BitConverter.GetBytes(uint_0 + 1), 0, 4);
                    }
                    storageContainerIO_0.AddFile("GameInfo");
                }
                return true;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Set even when an exception is swallowed, so GetId cannot spin forever. A failed
                // call still returns 1 or whatever value was read.
                bool_0 = true;
            }
            return true;
        }
    }
}
