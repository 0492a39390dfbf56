/*
 * Serializes a subclass instance to XML and stores it through a storage container, then reads it
 * back. Subclasses supply the file name and a Deserialize override that copies state out of the
 * freshly read instance. Save serializes into memory, optionally merges extra elements through
 * AddExternalSerialization, zlib-compresses the result unless IgnoreCompression is set, and only
 * then writes the file. Load tries the compressed file first and falls back to the plain one,
 * deserializes it, and finally calls Initialize and LoadAction. Both paths log any exception and
 * return false, as they do when no storage container is available.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using Prilerel.World;
using Prilerel.Structures;
using System.IO;
using Prilerel.Primitive;
using Ionic.Zlib;

namespace Prilerel.IO
{
    //baseIO object, to be serialized 

    public abstract class BaseIO
    {
        [XmlIgnore]
        public Action<string> LoadAction { get; set; }

        [XmlIgnore]
        public Action SaveAction { get; set; }

        [XmlIgnore]
        public bool IgnoreCompression { get; set; }

        public bool Save()
        {
            return Save(string.Empty);
        }

        public bool Save(string directory)
        {
            // The work is done in SaveCallBack, run through the storage container helper; the
            // directory string comes back to the callback as its object argument.
            StorageContainerCallBack scb = new StorageContainerCallBack(SaveCallBack);
            return StorageContainerIO.UseStorageContainer(scb, directory);
        }

        public bool SaveCallBack(StorageContainerIO sc, object directory)
        {
            if (sc == null)//storage not found
            {
                return false;
            }
            // An argument that is not a string becomes null, which GetFilename treats like an
            // empty path, so the file is written at the container root.
            string dir = directory as string;
            String filename = GetFilename(dir);

            try
            {
                sc.VerifyDirectory(dir);
                // Serializes the runtime subclass type, so the subclass's serializable members are
                // written, not just those declared here.
                XmlSerializer serializer = new XmlSerializer(GetType());
                
                {
                    Stream mStream = new MemoryStream();
                    // The XDocument round trip runs only when the subclass names an items element
                    // and also opts in through AdditionalSave; otherwise the serializer output is
                    // used as it is.
                    if ((XmlItems != null || XmlDroppedItems != null) && AdditionalSave)
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            serializer.Serialize(memoryStream, this);//serialize this IO object
                            XDocument doc = XmlUtils.Load(memoryStream);
                            var root = doc.Root;
                            if (root == null)
                            {
                                // Returning here leaves the existing file untouched, because it
                                // has not been opened yet.
                                return false;
                            }
                            // Subclasses append their extra elements to the root here, before the
                            // root is written into mStream.
                            AddExternalSerialization(root);
                            root.Save(mStream);
                        }
                    }
                    else
                    {
                        serializer.Serialize(mStream, this);//serialize this IO object
                    }

                    if (!IgnoreCompression)
                    {
                        MemoryStream compressStream = new MemoryStream();
                        // The final true keeps compressStream open after the zlib stream is
                        // disposed, so it can still be rewound and copied once this block ends.
                        using (ZlibStream zip = new ZlibStream(compressStream, CompressionMode.Compress, CompressionLevel.BestSpeed, true))
                        {
                            // Serialization leaves mStream positioned at its end, so it has to be
                            // rewound before copying.
                            mStream.Seek(0, SeekOrigin.Begin);
                            CopyStream(mStream, zip);
                        }
                        mStream.Dispose();
                        mStream = compressStream;
                    }
                    // Rewound again because either stream is positioned at its end after being
                    // written.
                    mStream.Seek(0, SeekOrigin.Begin);
                    using (Stream stream = sc.CreateFile(filename))
                    {
                        CopyStream(mStream, stream);
                    }
                    mStream.Dispose();
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
                return false;
            }
            // SaveAction runs only after a successful write; a caught exception returns false
            // before reaching it.
            if (SaveAction != null)
            {
                SaveAction();
            }
            return true;
        }

        private static void CopyStream(Stream input, Stream output)
        {
            // Copies in 1024-byte chunks until Read returns 0, then flushes and disposes the
            // output stream, so callers must not use output afterwards; the input stream is left
            // open.
            var buffer = new byte[1024];
            var count = input.Read(buffer, 0, buffer.Length);
            while (count > 0)
            {
                output.Write(buffer, 0, count);
                count = input.Read(buffer, 0, buffer.Length);
            }
            output.Flush();
            output.Dispose();
        }

        protected string GetFilename(string path)
        {
            // Compressed saves use the .xm extension and plain ones .xml; for example, Filename
            // "world" with path "saves" and compression on gives saves\world.xm.
            string ext = "xml";
            if (!IgnoreCompression)
            {
                ext = "xm";
            }
            if (string.IsNullOrEmpty(path))
            {
                return string.Format("{0}.{1}", Filename, ext);
            }
            return string.Format("{0}\\{1}.{2}", path, Filename, ext);
        }

        protected abstract string Filename { get; }

        protected virtual string XmlItems
        {
            get
            {
                return null;//no items
            }
        }

        protected virtual string XmlDroppedItems
        {
            get
            {
                return null;
            }
        }

        protected virtual bool AdditionalSave
        {
            get
            {
                return false;
            }
        }

        protected virtual void AddExternalSerialization(XElement root)
        {

        }

        public bool Load()
        {
            return Load(string.Empty);
        }

        public bool Load(string worldDir)
        {
            return StorageContainerIO.UseStorageContainer(LoadCallBack, worldDir);
        }

        public bool LoadCallBack(StorageContainerIO sc, object worldDir_o)
        {
            if (sc == null)//storage not found
            {
                return false;
            }
            string worldDir = worldDir_o as string;
            String filename = GetFilename(worldDir);
            try
            {
                // Falls back from the compressed name to the plain one: appending l turns name.xm
                // into name.xml. IgnoreCompression is switched on so the file is read as plain
                // XML, and it stays on, so later saves of this object write .xml.
                if (!sc.CheckFileExists(filename))//ensure the file exists
                {
                    filename += "l";
                    IgnoreCompression = true;
                    if (!sc.CheckFileExists(filename))
                    {
                        return false;
                    }
                }
                XmlSerializer deserializer = new XmlSerializer(GetType());

                using (Stream stream = sc.SC.OpenFile(filename, FileMode.Open))
                {
                    Stream mStream = stream;
                    if (!IgnoreCompression)
                    {
                        MemoryStream memStream = new MemoryStream();
                        // The file stream is copied into a decompressing zlib stream whose output
                        // lands in memStream; true keeps memStream open after the zlib stream is
                        // disposed.
                        using (ZlibStream zip = new ZlibStream(memStream, CompressionMode.Decompress, true))
                        {
                            CopyStream(mStream, zip);
                        }
                        mStream.Dispose();
                        mStream = memStream;
                        mStream.Seek(0, SeekOrigin.Begin);
                    }


                    // Subclasses copy what they need from this newly built instance in
                    // Deserialize(object).
                    Object deserialized = deserializer.Deserialize(mStream);

                    Deserialize(deserialized);

                    // The same stream is parsed a second time to pick out the optional elements
                    // named by XmlItems and XmlDroppedItems, and each one found is passed to
                    // Deserialize(XElement).
                    XElement doc = XmlUtils.GetRoot(mStream);
                    XElement element = doc.Element(XmlItems);
                    if (element != null)
                    {
                        Deserialize(element);
                    }
                    element = doc.Element(XmlDroppedItems);
                    if (element != null)
                    {
                        Deserialize(element);
                    }
                    

                    mStream.Flush();
                    mStream.Dispose();//cleanup
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
                return false;
            }
            // Initialize and LoadAction run only after a successful read; LoadAction receives the
            // directory string, which may be empty or null.
            Initialize();
            if (LoadAction != null)
            {
                LoadAction(worldDir);
            }
            return true;
        }

        protected abstract void Deserialize(Object deserialized);

        protected virtual void Deserialize(XElement element)
        {

        }

        public virtual void Initialize()
        {

        }
    }
}
