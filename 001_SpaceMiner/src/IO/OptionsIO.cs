/*
 * Holds the user's options as an XML-serialized record and keeps one shared instance in Options.
 * InitializeOptions creates it once and, if the saved file loads, pushes the sound and music flags
 * into AudioManager. Deserialize copies each field from the loaded object, and SaveAction applies
 * the current values to audio and to the running game world. Both end in ReactToSettings, which
 * recomputes the magma flag.
 */
using System.Xml.Serialization;
using AiLab.WorldModel;
using Prilerel;
using Prilerel.Audio;
using Prilerel.IO;

namespace SpaceMiner.IO
{
    [XmlRoot]
    public class OptionsIO : BaseIO
    {
        [XmlElement]
        public bool InvertY;
        [XmlElement]
        public bool ShowTutorials;
        [XmlElement]
        public int DrawDistance;
        [XmlElement]
        public bool PlayMusic;
        [XmlElement]
        public bool PlaySounds;
        [XmlElement]
        public bool SimplifyMap;
        [XmlElement]
        public int Sensitivity;
        [XmlElement]
        public int Brightness;
        [XmlElement]
        public bool UseAvatars;
        [XmlElement]
        public string Resolution;
        [XmlElement]
        public int Code;

        /// <summary>
        /// Assigning PeacefulMode also sets LifeManager.PeacefulMode, so constructing or loading an
        /// instance changes that global too.
        /// </summary>
        private bool _peacefulMode = true;
        [XmlElement]
        public bool PeacefulMode
        {
            get { return _peacefulMode; }
            set
            {
                _peacefulMode = value;
                LifeManager.PeacefulMode = value;
            }
        }

        public static void InitializeOptions()
        {
            // Repeat calls keep the first instance and skip loading.
            if (Options != null)
                return;
            Options = new OptionsIO();
            // If loading fails, the constructor defaults stay in the object but AudioManager is
            // left untouched.
            if (Options.Load())
            {
                AudioManager.PlaySounds = Options.PlaySounds;
                AudioManager.DefaultPlaySound = Options.PlaySounds;
                AudioManager.PlayMusic = Options.PlayMusic;
                AudioManager.DefaultPlayMusic = Options.PlayMusic;
            }
        }

        private static OptionsIO _optionsIO;
        [XmlIgnore]
        public static OptionsIO Options
        {
            get { return _optionsIO; }
            private set { _optionsIO = value; }
        }

        public OptionsIO()
        {
            IgnoreCompression = true;
            InvertY = false;
            ShowTutorials = true;
            DrawDistance = 1;
            PlaySounds = PlayMusic = true;
            Sensitivity = Brightness = 50;
            UseAvatars = false;
            Resolution = "1280 x 720";
            // Goes through the setter, so a fresh instance resets LifeManager.PeacefulMode to
            // false.
            PeacefulMode = false;
            SimplifyMap = false;
            SaveAction = () =>
                             {
                                 Prilerel.Audio.AudioManager.DefaultPlaySound = this.PlaySounds;
                                 Prilerel.Audio.AudioManager.DefaultPlayMusic = this.PlayMusic;
                                 Prilerel.Audio.AudioManager.PlaySounds = this.PlaySounds;
                                 Prilerel.Audio.AudioManager.PlayMusic = this.PlayMusic;

                                 var gameworld = GameWorld.GAMEWORLD;
                                 // Without a running game world there is nothing to pass the
                                 // options to, so only title music is started.
                                 if (gameworld != null)
                                 {
                                     gameworld.SetOptions(this);
                                 }
                                 else
                                 {
                                     Prilerel.Audio.AudioManager.PlayTitleMusic();
                                 }

                                 ReactToSettings();
                             };
        }

        protected override string Filename
        {
            get
            {   
                return "Options";
            }
        }

        protected override void Deserialize(object deserialized)
        {
            var settings = deserialized as OptionsIO;
            // When the loaded object is not an OptionsIO, the current values stay as they are, yet
            // ReactToSettings still runs.
            if (settings != null)
            {
                InvertY = settings.InvertY;
                ShowTutorials = settings.ShowTutorials;
                DrawDistance = settings.DrawDistance;
                PlayMusic = settings.PlayMusic;
                PlaySounds = settings.PlaySounds;
                Sensitivity = settings.Sensitivity;
                Brightness = settings.Brightness;
                UseAvatars = settings.UseAvatars;
                Resolution = settings.Resolution;
                PeacefulMode = settings.PeacefulMode;
                SimplifyMap = settings.SimplifyMap;
                Code = settings.Code;
            }
            ReactToSettings();
        }

        private void ReactToSettings()
        {
            // Outside XNA network games magma is always enabled; in one it depends on the bit with
            // value 4 in Code, e.g. Code 5 enables it (5 & 4 = 4), while Code 3 disables it.
            Prilerel.GlobalHelpers.IsMagmaEnabled = !GameManager.Game.IsXNANetwork || (Code & 4) != 0;
        }
    }
}
