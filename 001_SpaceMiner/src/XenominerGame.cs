/*
 * Plugs Xenominer's content and lifecycle into the PrilerelGame base. LoadResources loads
 * renderers, models, item and recipe data, the terrain system and the network game state.
 * ResetGame and CleanupResources both stop the running world, and CleanupResources also clears
 * spawn height, the life system, bullets and network state. Check compares assembly versions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.GameObjects;
using Prilerel.World;
using Prilerel.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Prilerel.Screens.Menu.MenuItems;
using SpaceMiner.Networking.GameState;
using SpaceMiner.GameObjects;
using SpaceMiner.Screens;
using SpaceMiner.Networking;
using AiLab.WorldModel;



using Microsoft.Xna.Framework.Net;
using SpaceMiner.GameObjects.Items;


using SpaceMiner.XM_TerrainSystem;
using Prilerel.TerrainSystem;

namespace SpaceMiner
{
	public class XenominerGame: PrilerelGame
	{   
		public XenominerGame():   // title, identifier
			base("Xenominer", "spaceminer")   
		{
		}
		
		protected override void LoadFonts()
		{
            GameFonts.Initialize<XenoMinerFonts>(Content);
		}
		
		protected override void LoadResources()
		{
            SkySphere.LoadContent(GraphicsDevice, Content);
            PlanetRenderer.LoadContent(GraphicsDevice, Content);
            AuroraRenderer.Initialize(GraphicsDevice, Content);
            GameModels.LoadContent(GraphicsDevice, Content);
            StaticResources.LoadContent(Content);
            
            ItemFactory.Initialize(Content);
            RecipeCodex.Initialize(Content);
            Xenominer_TerrainSystem.LoadContent(this, Content, GraphicsDevice);
            
            // Registers these seven sounds with AudioManager's stop-screen list.
            AudioManager.AddStopScreenSound(SoundType.ShuttleHum);
            AudioManager.AddStopScreenSound(SoundType.BotHack);
            AudioManager.AddStopScreenSound(SoundType.HUD);
            AudioManager.AddStopScreenSound(SoundType.Click2);
            AudioManager.AddStopScreenSound(SoundType.Click3);
            AudioManager.AddStopScreenSound(SoundType.CacheSuccess);
            AudioManager.AddStopScreenSound(SoundType.CacheFail);

            // A single shared instance, created after the terrain system has loaded and before the
            // network state is initialized.
            HudEffectRenderer.Instance = new HudEffectRenderer(this);

            NetworkGameState.Initialize();
		}

        public override void ResetGame()
        {
            GameWorld gw = GameWorld.GAMEWORLD;
            if (gw != null)
            {
                // Passes false here, while CleanupResources passes true and then discards the
                // world.
                gw.StopWorld(false);
            }

            base.ResetGame();
        }

		protected override void CleanupResources()
		{                   
            // Clears the spawn height and its set flag so neither carries over to the next
            // session.
            GlobalHelpers.SpawnHeight = 0;
            GlobalHelpers.SpawnHeightSet = false;

            if (GameWorld.GAMEWORLD != null && GameWorld.GAMEWORLD.world != null)
            {
                GameWorld.GAMEWORLD._bots.StopSound();

                GameWorld.GAMEWORLD.StopWorld(true);
                GameWorld.GAMEWORLD.world = null;
                GameWorld.GAMEWORLD = null;
            }

            // Cleared again so GAMEWORLD ends up null even when it existed without a world.
            GameWorld.GAMEWORLD = null;
                       
            LifeManager.StopLifeSystem();

            BulletManager.Reset();
            NetworkGameState.NETWORKGameState.Reset();
		}
		
		/// <summary>
		/// Provides data to add to the local user profile for next time play.
		/// The goal here is to send back some data from the game session
		/// as needed.
		/// </summary>
		/// <returns>An instantiated profile information object
		/// </returns>
		public override IPlayerMod	GetPlayerInfo()
		{
			return new PlayerInfo();
		}

        /// <summary>
        /// True only when t's assembly, this game's assembly and the PrilerelGame assembly all
        /// report the same version; Version equality compares the numbers, not references.
        /// </summary>
        public static bool Check(System.Type t)
        {
            Version own2 = t.Assembly.GetName().Version;
            Version own = typeof(XenominerGame).Assembly.GetName().Version;
            Version own1 = typeof(PrilerelGame).Assembly.GetName().Version;
            bool flag = own2 == own && own2 == own1;
            return flag;
        }
    }
}
