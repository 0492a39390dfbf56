/*
 * Lists the saved world folders and, on selection, loads the chosen world into GlobalHelpers
 * before starting gameplay. A click only records the world and sets a loading flag. The next
 * Update performs the load once and clears the flag, and it runs a conversion first when the
 * storage holds file names in the old dash format. Copy and delete go through context actions or
 * the Y and X buttons. Both run inside a storage container callback and report failures in a
 * message box.
 */
namespace SpaceMiner
{
	using System;
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Prilerel;
	using Prilerel.IO;
	using Prilerel.Screens;
	using Prilerel.Screens.Menu;
	using SpaceMiner.Screens;
	using SpaceMiner.GameObjects;
	using SpaceMiner.IO;
	using SpaceMiner.XM_TerrainSystem;
	using WorldIO = SpaceMiner.IO.WorldIO;

    /// <summary>
    /// Lists the saved worlds and lets the player load, copy or delete them.
    /// </summary>
    public class SavedGamesMenu : ButtonDialog
    {
        #region Fields

        private List<string> _worldNames;
        private bool _loading;
        private string _worldToLoad;

        #endregion

        #region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
        public SavedGamesMenu() : base ("SAVED GAMES")
        {
			_worldNames = new List<string>();
			_worldToLoad = string.Empty;
            // Six rows are shown at a time, and the list scrolls with the selection.
            MaxEntries = 6;
            SelectionScroll = true;
			YPosition = TitleYPos;
			// These context entries reuse the edit and X handlers with the controlling player.
			AddContext("Copy", OnCopy);
			AddContext("Delete", OnX);
        }

		public override void LoadContent()
		{
			// Load the World names...
			_worldNames = StorageContainerIO.GetDirectoryNamesOnStartup();
			foreach (var filename in _worldNames)
			{
				// Folders whose names begin with two underscores are kept off the list.
				if (!filename.StartsWith("__")) AddButton(filename);
			}
			AddDisplayButton("A", "a-select");
			AddDisplayButton("B", "b-back");
			AddDisplayButton("Y", "y-copy");
			AddDisplayButton("X", "x-delete");
			base.LoadContent();
		}

		#endregion

        #region Methods

        public override void HandleClick(Button button)
        {
            OnQuickLoad(button.Text);
        }

        /// <summary>
        /// Queues the chosen world for loading on the next update.
        /// </summary>
        private void OnQuickLoad(string world)
        {
            // An empty button text is not a world, so nothing is queued.
            if (string.IsNullOrEmpty(world)) return;

            // While a load is pending, further clicks are ignored, so the first queued world is
            // the one loaded.
            if (this.ControllingPlayer != null && !_loading)
            {
                _loading = true; //otherwise it loads and-or converts damn near every update and overarching process
                _worldToLoad = world;
                GlobalHelpers.worldName = world;
            }
        }
		
		/// <summary>
		/// Update the menu.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update (gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// Loading runs here rather than in the click handler. The flag is cleared on both the
			// failure and the success path, so the load happens once per selection.
			if (_loading == true)
			{

                SpaceMiner.IO.WorldIO worldIO = new SpaceMiner.IO.WorldIO();
                // Filenames is reset before loading and again after a failure;
                // getConvertableWorlds reads that list after the load.
                StorageContainerIO.ResetFilenames();
				if (!worldIO.Load (_worldToLoad))
				{
					_loading = false;
					DisplayOk ("LOAD ERROR", "World failed to load.", YPosition);
					StorageContainerIO.ResetFilenames();
					return;
				}

				// The loaded header values are copied into GlobalHelpers before any screen is
				// started.
				GlobalHelpers.WorldSeed = worldIO.WorldSeed;
				GlobalHelpers.SpawnHeight = worldIO.SpawnHeight;
				GlobalHelpers.Spawn = worldIO.Spawn;
				GlobalHelpers.botPosition = worldIO.BotPosition;
				GlobalHelpers.placedBot = worldIO.PlacedBot;
                GlobalHelpers.GamePlayTimeTemp = worldIO.GameDateTime;
				GlobalHelpers.worldName = _worldToLoad;
				
				Xenominer_TerrainSystem._TerrainVersion = worldIO.TerrainVersion;

				// Only BIOME_1 worlds also supply a spawn point and a pilon position; for other
				// versions GlobalHelpers keeps the values it already holds.
				if (worldIO.TerrainVersion == Xenominer_TerrainSystem.TerrainVersion.BIOME_1)
				{
					GlobalHelpers.SpawnPoint = worldIO.SpawnPoint;
					GlobalHelpers.BotPilonPosition = worldIO.BotPilonPosition;
				}

				var stringList = getConvertableWorlds();
				// ControllingPlayer is not null here, because the flag is only set when it is.
				if (stringList.Count != 0) LoadingScreen.ConvertSave(base.ScreenManager, this.ControllingPlayer.Value, stringList); //Save exists but in old format
				else
				{
					var gp = new GameplayScreen(this.ScreenManager, this.ControllingPlayer.Value, createWorld: true);
					LoadingScreen.LoadSave(gp);
				}
				_loading = false;
			}
		}

		public override void HandleInput(GameTime gameTime, InputState input)
		{
			base.HandleInput(gameTime, input);
		}

		/// <summary>
		/// Get a List of our Index-World Data saves
		/// </summary>
		private List<string> getConvertableWorlds()
		{
			List<string> list = new List<string>();

			// Takes the part after the last backslash and keeps it when it splits on '-' into
			// exactly two pieces: "saves\12-34" yields "12-34", while "a-b-c" is skipped. With no
			// backslash, LastIndexOf returns -1 and the whole name is used.
			foreach (var name in StorageContainerIO.SCIO.Filenames)
			{
				var partOfString = name.Substring(name.LastIndexOf('\\') + 1);
				if (partOfString.Contains("-"))
				{
					var arr = partOfString.Split('-');
					if (arr.Length == 2)
					{
						list.Add(partOfString);
					}
				}
			}

			return list;
		}
		
        protected override void OnXPressed(PlayerIndex playerIndex)
        {
            MenuEntry entry = this.CurrentEntry;
            if (entry == null) return;

			const string message = "Are you sure you want to delete {0}?";
			var messageBox = MessageBox.CreateConfirm("Delete", string.Format(message, entry.Text), this.YPosition);
			// The confirmation opens with No selected.
			messageBox.DefaultSelection = "No";
			messageBox.Selected += ConfirmDelete;
			Display(messageBox);
        }

		private void DeleteWorld()
		{
			// UseStorageContainer calls back into the overload below, which reads the selection
			// from CurrentEntry again instead of using the passed object.
			StorageContainerIO.UseStorageContainer(DeleteWorld, this.CurrentEntry);
		}

		private bool DeleteWorld(StorageContainerIO storageContainerIO, object obj)
		{
			if (storageContainerIO == null) return false;
			try
			{
				var worldName = this.CurrentEntry.Text;
				storageContainerIO.DeleteDirectory(worldName);
				// The entry leaves the menu only after the folder delete returned without
				// throwing.
				Remove(this.CurrentEntry);
				return true;
			}
			catch (Exception ex)
			{
				Logger.Log(ex);
				DisplayOk("DELETE ERROR", "Failed to delete world.", this.YPosition);
			}
			return false;
		}

		private void ConfirmDelete(object sender, PlayerIndexEventArgs e)
		{
			var messageBox = sender as MbMessage;
			if (messageBox == null) return;
			if (messageBox.IsYes) DeleteWorld();
			messageBox.Close();
		}

		protected override void OnEdit(PlayerIndex playerIndex)
		{
			if (this.CurrentEntry == null) return;
			var world = this.CurrentEntry.Text;
			// The world and the new name are packed into one object as "source:new"; CopyFullWorld
			// splits it on ':' and uses the first two parts.
			KeyboardHelper.GetKeyboardInput(this.ScreenManager, playerIndex, "Copy", "Enter name of world", string.Empty,
											input => StorageContainerIO.UseStorageContainer(CopyFullWorld, world + ":" + input));
		}

		private bool CopyFullWorld(StorageContainerIO storageContainerIO, object obj)
		{
			if (storageContainerIO == null) return false;
			try
			{
				var arr = obj.ToString().Split(':');
				storageContainerIO.CopyDirectory(arr[0], arr[1]);
				// After a successful copy, this menu closes itself instead of adding the new entry
				// to its list.
				ScreenManager.RemoveScreen(this);
				return true;
			}
			catch (Exception)
			{
				DisplayOk("COPY ERROR", "Failed to copy world.", this.YPosition);
			}
			return false;
		}

		private void OnCopy()
		{
			OnEdit(this.ControllingPlayer.Value);
		}

		private void OnX()
		{
			OnXPressed(this.ControllingPlayer.Value);
		}
		
        #endregion
    }
}
