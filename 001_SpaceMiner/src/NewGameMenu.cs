/*
 * Collects a world name, a seed and a difficulty mode for a new world, then starts it. The
 * constructor picks a random seed and the first unused name of the form World01, World02 and so
 * on. LoadContent must run after the constructor, because it builds the three value buttons from
 * those fields. HandleClick tells the value buttons apart by title and opens either a keyboard
 * prompt or the difficulty menu. The submit callbacks check the input, store it in the fields and
 * refresh the button text, and Start copies name and seed into GlobalHelpers before loading a
 * gameplay screen.
 */
namespace SpaceMiner
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Microsoft.Xna.Framework;
	using SpaceMiner.GameObjects;
	using Prilerel;
	using Prilerel.IO;
	using Prilerel.Screens;
	using Prilerel.Screens.Menu;

	/// <summary>
	/// Lets the player choose the name, seed and difficulty of a new world and start it.
	/// </summary>
    public class NewGameMenu : ButtonDialog
    {
        #region Fields

        /// <summary>
        /// Exclusive upper bound for random seeds and the modulus for hashed text seeds, so
        /// generated seeds fall in 1 to 99998 and hashed ones in 0 to 99998.
        /// </summary>
        private const int RandomMax = 99999;
        /// <summary>
        /// Length limit passed to GetValidPathName when a typed world name is cleaned.
        /// </summary>
        private const int LengthWorld = 12;
        private const string StartCmd = "Start";
        private const string RandomSeedCmd = "Random Seed";
        /// <summary>
        /// Titles of the three value buttons; HandleClick switches on them, so they must stay
        /// distinct from each other and from the two command labels.
        /// </summary>
        private const string _worldName = "WORLD NAME";
        private const string _worldSeed = "WORLD SEED";
        private const string _difficulty = "DIFFICULTY";
        private Button _worldNameButton;
		private Button _worldSeedButton;
        private Button _difficultyButton;
        /// <summary>
        /// Random.Next excludes its upper bound, so the starting seed is 1 to 99998.
        /// </summary>
        private uint _seed = (uint)(new Random()).Next(1, RandomMax);
        private List<string> _worldNames;
        private string _seedText;
        private string _newWorldName = "";

        #endregion

        #region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
		public NewGameMenu() : base ("NEW GAME")
		{
			YPosition = TitleYPos;
			DefaultSelection = StartCmd;

			// Convert the number to a string seed.
			_seedText = _seed.ToString(CultureInfo.InvariantCulture);

			_worldNames = StorageContainerIO.GetDirectoryNamesOnStartup(); // Load the World names...

			// Modes
			PlayerOptions.SetMode("Normal");

			// Next 'world' ?
			var i = 1;
			// Finds the lowest free default name: with World01 and World02 taken, i ends at 3 and
			// the name is World03. PadLeft pads to two digits only, so past 99 the names become
			// World100 and so on. List.Contains compares case-sensitively.
			while (_worldNames.Contains("World" + i.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')))
				i++;
			
			_newWorldName =  "World" + i.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');

            if(_worldNames.Count == 0 && _newWorldName == "")
            {
                _newWorldName = "NullDeviceName";
            }
		}

		public override void LoadContent()
		{
			AddDisplayButton("A", "a-select");
			AddDisplayButton("B", "b-back");

			_worldNameButton = new MultiTextButton(_worldName, _newWorldName);
			_worldSeedButton = new MultiTextButton(_worldSeed, _seedText);
            _difficultyButton = new MultiTextButton(_difficulty, PlayerOptions.Mode);
			AddButton(_worldNameButton);
			AddButton(_worldSeedButton);
            AddButton(_difficultyButton);
			AddButton(StartCmd);
			AddButton(RandomSeedCmd);
			base.LoadContent();
		}

		#endregion

		#region Methods

        private bool InList(List<string> someList, string someString)
        {
            foreach (string s in someList)
                if (s.Equals(someString, StringComparison.CurrentCultureIgnoreCase))
                    return true;

            return false;
        }

        public override void HandleClick(Button button)
        {
            // Keyboard prompts and the gameplay screen need a PlayerIndex, so clicks are ignored
            // until a controlling player is set.
            if (this.ControllingPlayer == null) return;
            PlayerIndex playerIndex = this.ControllingPlayer.Value;

            var tempText = button.Text;
            // Multi-text buttons are identified by their title.
            var btn = button as MultiTextButton;
			// The Text of a value button is whatever the callbacks below write into it, so it
			// cannot be matched against the fixed labels.
			if (btn != null)
			{
				tempText = btn.Title;
			}

			switch (tempText)
			{
				case _difficulty:
					DifficultyMenu dm = new DifficultyMenu();
					// The difficulty button is refreshed from PlayerOptions.Mode only when this
					// submenu closes.
					dm.OnClose += dm_OnClose;
					AddScreen(dm, false);
					break;

				case _worldName:
					KeyboardHelper.GetKeyboardInput(base.ScreenManager, playerIndex, "World Name", "Enter a World name", _newWorldName, new Action<string>(OnNewWorldNameSubmitted));
					break;

				case _worldSeed:
					// Both prompts report through callbacks, so the fields change later, when the
					// player submits, and not when this case returns.
					KeyboardHelper.GetKeyboardInput(base.ScreenManager, playerIndex, "SeedNumber", "Enter a World seed", _seedText, OnSeedNumberSubmitted);
					break;

				case RandomSeedCmd:
					// Same range as the constructor's seed; the world name is left unchanged.
					_seed = (uint)(new Random()).Next(1, RandomMax);
					_seedText = _seed.ToString(CultureInfo.InvariantCulture);
					_worldSeedButton.Text = _seedText;
					break;

				case StartCmd:
					StartNewGame(playerIndex);
					break;
			}
        }

        private void dm_OnClose(object sender, PlayerIndexEventArgs e)
        {
            _difficultyButton.Text = PlayerOptions.Mode;
        }

        /// <summary>
        /// Some basic error checking maybe?...
        /// </summary>
        private void OnNewWorldNameSubmitted(string newWorldNameString)
        {
            if (String.IsNullOrEmpty(newWorldNameString)) return; //Should just stop abruptly without a submit

			// When this call returns true it consumes the text, and the world name stays
			// unchanged.
			if (Equipinator2000.EnableEnhancement(newWorldNameString)) return;

            // Names are reread so the duplicate check below sees worlds created or deleted since
            // the menu opened.
            _worldNames = StorageContainerIO.GetDirectoryNamesOnStartup(); // Load the World names...

			var validPathName = HelperExtensions.GetValidPathName(newWorldNameString, this.Font, LengthWorld);
			// An empty result means nothing usable was left of the input, so the player is told
			// and the old name is kept.
			if (String.IsNullOrEmpty(validPathName))
			{
				DisplayOk("Invalid Name", "Invalid world name", TitleYPos);
                return;
            }

			if (_worldNames.HasDuplicate(validPathName))
			{
				DisplayOk("World exists", String.Format("{0} already exists", validPathName), TitleYPos);
				return;
			}

			_newWorldName = validPathName;
			OnNewWorldNameUpdated();
        }
		
		private void OnNewWorldNameUpdated()
		{
			_worldNameButton.Text = _newWorldName;
            // The new text has a different width, so the button is centred again horizontally
            // while keeping its row.
            _worldNameButton.Position = new Vector2(this.CenterHorizontal(_worldNameButton), _worldNameButton.Position.Y);
		}

        /// <summary>
        /// Used to convert super junky user input to a valid World Seed Number;
        /// </summary>
        private void OnSeedNumberSubmitted(string toConvert)
        {
            if (String.IsNullOrEmpty(toConvert)) return;

            uint outValue = 0;
            // If the string is already a valid number, just leave it alone...
            if (!uint.TryParse(toConvert, out outValue))
            {
                // Text that is not a plain number becomes a sum of character codes weighted by
                // powers of 8, reduced modulo RandomMax: "ab" gives 97 * 1 + 98 * 8 = 881. Numeric
                // input skips this step, so 123456 stays 123456 even though it is above RandomMax.
                uint powerOf = 1;
                foreach (char c in toConvert)
                {
                    outValue += (uint)c * powerOf;
                    powerOf *= 8;
                }
                outValue %= RandomMax;
            }
            _seed = (uint)outValue;
            // The text is rebuilt from the number, so the button shows the parsed or hashed value
            // rather than what was typed.
            _seedText = _seed.ToString(CultureInfo.InvariantCulture);
            _worldSeedButton.Text = _seedText;
        }

        /// <summary>
        /// Starts the actual new game when "ok"/"yes"/"start" is confirmed by the user...
        /// </summary>
        private void StartNewGame(PlayerIndex playerIndex)
        {
            GlobalHelpers.worldName = _newWorldName;
            GlobalHelpers.WorldSeed = _seed;
            // GlobalRandom is seeded from the world seed, so the same seed gives the same random
            // sequence for the new world.
            GlobalHelpers.GlobalRandom = new Random((int)_seed);
            GlobalHelpers.placedBot = false; //Fixes world blank on previous successful load
            // Trial games start from a fixed clock value instead of GlobalHelpers.StartTime.
            GlobalHelpers.GamePlayTimeTemp = GlobalHelpers.IsTrial ? new DateTime(1, 1, 1, 4, 15, 0) : GlobalHelpers.StartTime;
			var gp = new GameplayScreen(this.ScreenManager, playerIndex, createWorld: true);
			LoadingScreen.LoadNew(gp);
        }
		
        #endregion
    }
}
