using System;
using Prilerel.ClassSystem.SkillSystem;
using System.IO;
using Microsoft.Xna.Framework;
using Prilerel.IO;


namespace Prilerel.ClassSystem
{
    /// <summary>
    /// Represents a player controlled character.
    /// </summary>
    public abstract class PlayerCharacter
    {

        //*The filename of this player character file.
        private string FileName;
        //*The actual name of this character.
        public string Name { get; protected set; }
        //*The character class, as an int for storage.
        public byte Class { get; protected set; }
        //*The current character level.
        public int Level { get; protected set; }
        //*The current character experience.
        public long Experience { get; protected set; }
        //*Current skillset.
        public Skill[] Skills { get; protected set; }

        /// <summary>
        /// Tells us whether or not this character is valid.
        /// </summary>
        public abstract bool IsValid { get; }

        /// <summary>
        /// Initializes a character as a NEW character.
        /// </summary>
        /// <param name="setup">The character setup definition.</param>
        public virtual void Initialize(CharacterSetup setup)
        {
            //Set the name based on the set up name.
            Name = setup.Name;
            //Set the class based on the index captured.
            Class = (byte)setup.Class;
            //Set the level based on the set up level.
            Level = (int)setup.Level;
            //Set the experience based on the set up experience.
            Experience = (long)setup.Experience;
            //Initialize skill set.
            Skills = new Skill[0];
        }

        /// <summary>
        /// Loads the character associated with the filename.
        /// </summary>
        /// <param name="filename"></param>
        public void Load(string filename)
        {
            //Assign the file name.
            FileName = filename;

            // Any read failure is logged and swallowed, so a partly read file can leave some
            // fields loaded and others at earlier values.
            try
            {
                //See if the file name exists.
                if (StorageExists(filename))
                {
                    //Open the required file.
                    using (Stream file = StorageContainerIO.SCIO.SC.OpenFile(filename, FileMode.Open))
                    {
                        //Create a binary reader on the file system.
                        using (BinaryReader reader = new BinaryReader(file))
                        {
                            //Read the class.
                            Class = reader.ReadByte();
                            //Read the level.
                            Level = reader.ReadInt16();
                            //Read the experience.
                            Experience = reader.ReadInt64();
                            //Call the load function of the sub-class.
                            this.Load(reader);
                            //Read the lenght of the name.
                            byte length = reader.ReadByte();
                            //Make the character array.
                            char[] name = new char[length];
                            //Copy the data into an array.
                            reader.Read(name, 0, length);
                            //Set the name of the character.
                            Name = new string(name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Log the exception.
                Logger.Log(ex);
            }
        }

        /// <summary>
        /// Hook for subclass fields; it runs after the level and experience are read and before the
        /// name.
        /// </summary>
        protected virtual void Load(BinaryReader reader) { }

        /// <summary>
        /// Saves the character if it exists.
        /// </summary>
        public void Save()
        {
            //File name we save to.
            string file = FileName;

            //Check to make sure this is a valid instance and the file name is not null.
            if (IsValid && file != null)
            {
                // Save runs only when IsValid holds and a file name was set by an earlier Load.
                try
                {
                    //Create the required file.
                    using (var fileStream = StorageContainerIO.SCIO.CreateFile(file))
                    {
                        //Create a binary writer on the stream.
                        using (var fileWriter = new BinaryWriter(fileStream))
                        {
                            //Write the class number.
                            fileWriter.Write(Class);
                            //Write the level.
                            fileWriter.Write((Int16)Level);
                            //Write the experience.
                            fileWriter.Write((Int64)Experience);

                            //Call the children save member.
                            Save(fileWriter);

                            //Write the length of the name.
                            fileWriter.Write((byte)Name.Length);
                            //Write the name characters.
                            fileWriter.Write(Name.ToCharArray());
                        }
                    }
                }
                catch (Exception ex)
                {
                    //Log the exception.
                    Logger.Log(ex);
                }
            }
        }

        /// <summary>
        /// Hook for subclass fields; must mirror Load(BinaryReader) byte for byte.
        /// </summary>
        protected virtual void Save(BinaryWriter writer) { }

        /// <summary>
        /// Checks to see if the storage path exists.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private bool StorageExists(string filename)
        {
            //Check the storage container to see if the file exists.
            return StorageContainerIO.SCIO.CheckFileExists(filename);
        }
    }
}
