using System;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Prilerel.Audio;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// A disposed Game shuts MonoGame's audio down for the whole process, so these run in the
    /// collection of the tests that make a Game, never beside them.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class AudioTests
    {
        public AudioTests()
        {
            BringAudioUp();
        }

        internal static void BringAudioUp()
        {
            // A Game disposed by an earlier test shut OpenAL down but left SoundEffect's state at
            // initialized; set it back so Initialize brings OpenAL up again, as a new game would.
            FieldInfo state = typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            state.SetValue(null, Enum.ToObject(state.FieldType, 0));
            SoundEffect.Initialize();
            // The name XenominerGame hands to PrilerelGame; Settings.XML comes from the working folder.
            AudioManager.LoadAudioContent("spaceminer");
        }

        [Fact]
        public void EverySoundTypePlaysAndStops()
        {
            foreach (SoundType type in Enum.GetValues(typeof(SoundType)))
            {
                Cue cue = AudioManager.PlayCue(type, null, true);
                Assert.True(cue.IsPlaying, type.ToString());

                AudioManager.StopSound(type, true);
                Assert.True(cue.IsStopped, type.ToString());
            }
        }

        [Fact]
        public void GameMusicKeepsPlayingUntilStopped()
        {
            AudioManager.DefaultPlayMusic = true;
            AudioManager.PlayTitleMusic();
            Cue music = AudioManager.PlayCue(SoundType.GameMusic, null, false);

            // The placeholder wave lasts 0.1 s; music loops past its end.
            Thread.Sleep(300);
            AudioManager.Update(new GameTime());
            Assert.Equal(GameEmotion.TitleMusic.ToString(), music.Name);
            Assert.True(music.IsPlaying);

            AudioManager.StopGameMusic(false);
            Assert.True(music.IsStopped);
        }
    }
}
