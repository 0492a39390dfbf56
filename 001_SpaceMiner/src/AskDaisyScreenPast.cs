/*
 * Lists the Daisy tutorials the player has already seen as buttons and replays one when clicked. A
 * fixed table maps each button title to a TutorialTypes value. LoadContent builds the buttons from
 * the shown flags in GameWorld.GAMEWORLD.tutorials. HandleClick turns a title back into its type,
 * clears that flag and calls GameWorld.ShowTutorial. If nothing has been seen yet, a single
 * placeholder button closes the dialog instead.
 */
using System.Collections.Generic;
using Prilerel.Screens.Menu;
using Prilerel.Screens;
using Microsoft.Xna.Framework.Content;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    public class AskDaisyScreenPast : ButtonDialog
    {
        private const string NO_DIALOG = "No Dialog";
        /// <summary>
        /// Button text doubles as the lookup key, so each title here must match the text
        /// HandleClick reads back exactly.
        /// </summary>
        private Dictionary<string, TutorialTypes> titleDict = new Dictionary<string, TutorialTypes>()
        {
            {"Introduction", TutorialTypes.FirstLoad},
            {"Nanotech Rad", TutorialTypes.FirstAidRad},
            {"Nanotech Med", TutorialTypes.FirstAidMed},
            {"Helmet", TutorialTypes.Helmet},
            {"Jetpack", TutorialTypes.Jetpack},
            {"Doors", TutorialTypes.Doors},
            {"Ice to Air", TutorialTypes.Forge},
            {"Build a Shelter", TutorialTypes.BuildShelter},
            {"Seek Shelter", TutorialTypes.SeekShelter},
            {"Radiation Poisoning", TutorialTypes.FlyYouFool},
            {"Need to Breathe", TutorialTypes.Air},
            {"The Sun is Rising", TutorialTypes.FirstSunRise},
            {"Gravity Boots", TutorialTypes.Movement},
            {"Centriforge", TutorialTypes.Crafting},
            {"Your M.U.L.E.", TutorialTypes.Inventory},
            {"The Bot", TutorialTypes.Bots},
            {"Power Management", TutorialTypes.Energy},
            {"Endurium", TutorialTypes.Endurium}, 
            {"Repair and Reclaim", TutorialTypes.RepairReclaim }
        };

        public AskDaisyScreenPast()
            : base("Ask Daisy - Dialog")
        {
            this.MaxEntries = 6;
            this.SelectionScroll = true;
            YPosition = -1;
        }

        protected override void AddLayoutButtons(ContentManager content)
        {
            this.AddDisplayButton("B", "b-back");
        }

        protected override void LoadContent(ContentManager content)
        {
            Player player = Player.PlayerOne;
            bool showedNext = false;
            foreach (string title in titleDict.Keys)
            {
                // A title gets a button only when the Shown entry indexed by its enum value is
                // set; buttons appear in the dictionary's enumeration order.
                if (GameWorld.GAMEWORLD.tutorials.Shown[(int)titleDict[title]] || showedNext)
                {
                    AddButton(title);
                }
            }
            // With no tutorial seen the list would be empty, so the placeholder button is added to
            // give the player something to press.
            if (MenuEntries.Count == 0)
                AddButton(NO_DIALOG);
        }

        public override void HandleClick(Button button)
        {
            string clicked = button.Text;
            // The placeholder is not a dictionary key, so it must be handled before the lookup
            // below, which would otherwise throw.
            if (clicked == NO_DIALOG)
            {
                ExitScreen();
                return;
            }
            TutorialTypes type = titleDict[button.Text];
            // The flag is cleared before ShowTutorial is called, so the replayed tutorial counts
            // as not yet shown.
            GameWorld.GAMEWORLD.tutorials.Shown[(int)type] = false;
            GameWorld.ShowTutorial(type);
        }
    }
}
