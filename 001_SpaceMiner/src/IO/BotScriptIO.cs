/*
 * Saves and restores bot scripts as XML under the file name BotScripts. A BotScriptIO captures a
 * script's name, its script text, its eight macros A to H and the names of its item types. The
 * list constructor builds one entry for each non-null script in a name-keyed dictionary. After a
 * load, Initialize turns each entry back into a BotScript, finds its item types by name through
 * the item factory, and stores it in the game world's botPrograms under its name.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using Prilerel.Network;
using System.Xml.Serialization;
using Prilerel.IO;
using SpaceMiner.GameObjects.BotScripts;

namespace SpaceMiner.IO
{
    [XmlRoot]
    public class BotScriptIOList : BaseIO
    {
        [XmlElement("BotScript")]
        public List<BotScriptIO> BotScriptList = new List<BotScriptIO>();

        public BotScriptIOList()
        {
            BotScriptList.Clear();
        }

        public BotScriptIOList(Dictionary<string, BotScript> BotScripts)
        {
            BotScriptList.Clear();
            foreach (BotScript bs in BotScripts.Values)
            {
                // Null dictionary values are skipped, so the saved list can be shorter than the
                // dictionary.
                if (bs != null) { BotScriptList.Add(new BotScriptIO(bs)); }
            }
        }

        public override void Initialize()
        {
            // The game world is read once, before the loop, and every entry is stored into it.
            GameWorld gw = GameWorld.GAMEWORLD;
            foreach (var bot in BotScriptList)
            {
                BotScript b = new BotScript();
                b.Name = bot.Name;
                b.botScript = bot.Script;
                // Macros are restored by letter in the same A to H order that the BotScriptIO
                // constructor read them.
                b.SetMacro('A', bot.MacroA);
                b.SetMacro('B', bot.MacroB);
                b.SetMacro('C', bot.MacroC);
                b.SetMacro('D', bot.MacroD);
                b.SetMacro('E', bot.MacroE);
                b.SetMacro('F', bot.MacroF);
                b.SetMacro('G', bot.MacroG);
                b.SetMacro('H', bot.MacroH);
                // A script saved without a Types element keeps whatever types a new BotScript
                // starts with.
                if (bot.Types != null)
                {
                    b.types = new GameObjects.VoxelTypeItem[bot.Types.Length];
                    for (int cursor = 0; cursor < bot.Types.Length; cursor++)
                    {
                        // Each saved name goes through ItemFactory.GetItem and is cast to
                        // VoxelTypeItem. Slot order matches the saved array, so slot 2 is restored
                        // from Types[2].
                        b.types[cursor] = (GameObjects.VoxelTypeItem)GameObjects.ItemFactory.GetItem(bot.Types[cursor]);
                    }
                }
                // An existing program with the same name is replaced. If the file holds duplicate
                // names, the last entry wins.
                if (gw.botPrograms.ContainsKey(b.Name)) { gw.botPrograms[b.Name] = b; }
                else { gw.botPrograms.Add(b.Name, b); }
            }
        }

        protected override string Filename
        {
            get { return "BotScripts"; }
        }

        protected override void Deserialize(object deserialized)
        {
            var deserializedSettings = deserialized as BotScriptIOList;
            if (deserializedSettings != null) { BotScriptList = deserializedSettings.BotScriptList; }
        }
    }

    public class BotScriptIO
    {
        [XmlElement("Name")]
        public string Name;
        [XmlElement("Script")]
        public string Script;
        [XmlElement("MacroA")]
        public string MacroA;
        [XmlElement("MacroB")]
        public string MacroB;
        [XmlElement("MacroC")]
        public string MacroC;
        [XmlElement("MacroD")]
        public string MacroD;
        [XmlElement("MacroE")]
        public string MacroE;
        [XmlElement("MacroF")]
        public string MacroF;
        [XmlElement("MacroG")]
        public string MacroG;
        [XmlElement("MacroH")]
        public string MacroH;
        [XmlElement("Types")]
        public string[] Types;

        public BotScriptIO()
        {
        }

        public BotScriptIO(BotScript bb)
        {
            Name = bb.Name;
            Script = bb.botScript;
            MacroA = bb.GetMacro('A');
            MacroB = bb.GetMacro('B');
            MacroC = bb.GetMacro('C');
            MacroD = bb.GetMacro('D');
            MacroE = bb.GetMacro('E');
            MacroF = bb.GetMacro('F');
            MacroG = bb.GetMacro('G');
            MacroH = bb.GetMacro('H');
            // Item types are saved only by Name, which Initialize later passes back to the item
            // factory to find them again.
            Types = new string[bb.types.Length];
            for (int cursor = 0; cursor < bb.types.Length; cursor++)
            {
                Types[cursor] = bb.types[cursor].Name;
            }
        }
    }
}
