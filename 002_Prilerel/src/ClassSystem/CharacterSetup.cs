/*
 * Holds a character's name, class byte, level and experience; the constructor starts every
 * character at level 1 and leaves experience at zero.
 */
using Prilerel.Screens;

using Microsoft.Xna.Framework;

namespace Prilerel.ClassSystem
{
    public class CharacterSetup
    {
        public string Name { get; set; }
        public byte Class { get; set; }
        public int Level { get; set; }
        public long Experience { get; set; }

        public CharacterSetup(string name, byte playerClass)
        {
            this.Name = name;
            this.Class = playerClass;
            this.Level = 1;
        }
    }
}
