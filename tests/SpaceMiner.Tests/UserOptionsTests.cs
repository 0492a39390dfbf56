using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Prilerel;
using Prilerel.Audio;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.IO;
using SpaceMiner.Screens;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// The options dialog's Save, with Options.xml written through the Storage replacement in a
    /// folder of its own. Makes a GraphicsDevice for the fonts and needs DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class UserOptionsTests : IDisposable
    {
        readonly string _personal = StorageDevice.RootPath;
        readonly string _root = Path.Combine(Path.GetTempPath(), "UserOptionsTests-" + Guid.NewGuid().ToString("N"));
        // Save turns the game's sound on or off: put back as found for the other tests.
        readonly bool _music = AudioManager.PlayMusic, _sounds = AudioManager.PlaySounds;
        readonly bool _defaultMusic = AudioManager.DefaultPlayMusic, _defaultSounds = AudioManager.DefaultPlaySound;

        /// <summary>
        /// Puts chosen controls on the dialog in place of LoadContent's full set.
        /// </summary>
        class Dialog : UserOptions
        {
            public void Put(MenuEntry entry)
            {
                MenuEntries.Add(entry);
            }
        }

        public UserOptionsTests()
        {
            Directory.CreateDirectory(_root);
            StorageDevice.RootPath = _root;
            StorageContainerIO.InitializeDevice();
            StorageContainerIO.InitializeStorageContainer("Xenominer");
        }

        public void Dispose()
        {
            GameManager.Game = null;
            AudioManager.PlayMusic = _music;
            AudioManager.PlaySounds = _sounds;
            AudioManager.DefaultPlayMusic = _defaultMusic;
            AudioManager.DefaultPlaySound = _defaultSounds;
            StorageContainerIO.DeInit();
            StorageDevice.RootPath = _personal;
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        [Fact]
        public void SaveCopiesTheControlsAndWritesOptionsXml()
        {
            // As the game's LoadContent: a device, the fonts and menu textures, the network handler,
            // the options.
            using var game = new XenominerGame();
            GameManager.Game = game;
            ((IGraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
            GameFonts.Initialize<XenoMinerFonts>(game.Content);
            LookAndFeel.LoadContent(game.Content);
            NetworkManager.Initialize();
            OptionsIO.InitializeOptions();
            SpriteFont font = XenoMinerFonts.MediumDigitalFont;

            var dialog = new Dialog { ScreenManager = game.ScreenManager };
            dialog.Put(new Checkbox(font, "Invert Y") { Selected = true });
            dialog.Put(new Checkbox(font, "Music") { Selected = false });
            dialog.Put(new Slider(font, "Brightness", 0, 100) { Value = 80 });
            dialog.HandleClick(new Button(font, "Save"));

            OptionsIO saved = OptionsIO.Options;
            Assert.True(saved.InvertY);
            Assert.False(saved.PlayMusic);
            Assert.Equal(80, saved.Brightness);
            // With no Effects checkbox and no Sensitivity slider the values read false and 0.
            Assert.False(saved.PlaySounds);
            Assert.Equal(0, saved.Sensitivity);

            var reread = new OptionsIO();
            Assert.True(reread.Load());
            Assert.True(reread.InvertY);
            Assert.Equal(80, reread.Brightness);
        }
    }
}
