/*
 * Hands out a game id that grows across runs, stored as a 4-byte value in a storage file named
 * GameInfo. GetId asks the storage container to run ReadAndAdvanceId, spins on the shared flag
 * idRead until that callback sets it, and then returns the static gameId the callback left behind.
 * When the callback succeeds, it returns the stored value and writes back that value plus one, so
 * a new store yields 1 and stores 2.
 */
using System;
using System.IO;
using Prilerel.IO;

namespace SpaceMiner
{
    public class GameIO
    {
        /// <summary>
        /// Set only in the callback's finally block and never reset.
        /// </summary>
        private static bool idRead = false;
        private static uint gameId;

        public static uint GetId()
        {
            StorageContainerIO.UseStorageContainer(new StorageContainerCallBack(GameIO.ReadAndAdvanceId), null);
            // Busy-waits until the storage callback has run. idRead is never cleared here, so only
            // the first call waits.
            while (!idRead)
            {
            }
            return gameId;
        }

        /// <summary>
        /// The bytes are read and written with BitConverter, so they are in the machine's native
        /// byte order.
        /// </summary>
        private static bool ReadAndAdvanceId(StorageContainerIO storageContainerIO, object state)
        {
            try
            {
                gameId = 1;

                if (storageContainerIO.CheckFileExists("GameInfo"))
                {
                    byte[] buffer = new byte[4];
                    using (Stream stream = storageContainerIO.SC.OpenFile("GameInfo", FileMode.Open))
                    {
                        stream.Read(buffer, 0, 4);
                        gameId = BitConverter.ToUInt32(buffer, 0);
                    }
                    // Reopens the file at position 0 and overwrites its first four bytes; for
                    // example, a stored 5 is returned as 5 and replaced by 6.
                    using (Stream stream = storageContainerIO.SC.OpenFile("GameInfo", FileMode.OpenOrCreate))
                    {
                        stream.Write(BitConverter.GetBytes(gameId + 1), 0, 4);
                    }
                }
                else
                {
                    using (Stream stream = storageContainerIO.SC.OpenFile("GameInfo", FileMode.OpenOrCreate))
                    {
                        stream.Write(BitConverter.GetBytes(gameId + 1), 0, 4);
                    }
                    // The file is registered with the container only when it is first created.
                    storageContainerIO.AddFile("GameInfo");
                }
                return true;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs whether the steps succeed or an exception is swallowed, so GetId's spin
                // ends even when a step throws. After an exception, gameId holds 1 or the value
                // already read.
                idRead = true;
            }
            return true;
        }
    }
}
