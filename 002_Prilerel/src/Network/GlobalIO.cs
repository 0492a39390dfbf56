/*
 * Adds to BaseIO a check for whether this object's file is present in the storage container.
 */
namespace Prilerel.Network
{
    using System;
    using Prilerel;
    using Prilerel.IO;
    using Prilerel.Network;
    using Ionic.Zlib;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Xml.Serialization;

    public abstract class GlobalIO : BaseIO
    {
        protected GlobalIO()
        {
        }

        /// <summary>
        /// Builds the name by calling GetFilename with an empty argument and asks
        /// StorageContainerIO.SCIO. Any exception is logged and reported as false, so false means
        /// either absent or not checked.
        /// </summary>
        public bool Exists()
        {
            bool loaded = false;

            try
            {
                string name = this.GetFilename(string.Empty);
                loaded = StorageContainerIO.SCIO.CheckFileExists(name);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }

            return loaded;
        }
    }
}
