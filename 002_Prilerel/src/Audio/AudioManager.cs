/*
 * Wraps an XNA audio engine, two wave banks and a sound bank in static state that LoadAudioContent
 * builds from Settings.XML before anything can play. PlayCue starts cues by SoundType name and
 * keeps at most one Cue per SoundType in audioCues, so later calls can reuse or stop it. PlaySound
 * starts a cue without keeping it. Music changes go through SetEmotion, which only records a
 * target, and Update must then run every frame. That lets UpdateFade lower the music category to
 * FadeVolume, switch to the new emotion's track and raise it back to MusicVolume. PlayMusic gates
 * music and PlaySounds gates every other type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace Prilerel.Audio
{
    public class AudioManager
    {
        #region Static Declarations

        /// <summary>
        /// Created in LoadAudioContent; the wave banks and sound bank are all bound to this engine.
        /// </summary>
        private static AudioEngine          audioEngine;
        private static WaveBank             waveBank;
        /// <summary>
        /// Opened with the offset and packet-size constructor (0 and 4), which makes it a streaming
        /// wave bank read from disk during playback.
        /// </summary>
        private static WaveBank             waveBankStream;
        private static SoundBank            soundBank;
        /// <summary>
        /// UpdateFade writes the fading music volume into this category.
        /// </summary>
        private static AudioCategory         audioCategoryMusic;
        private static AudioCategory         audioCategoryEffect;

        #endregion Static Declarations

        /// <summary>
        /// Filled by AddStopScreenSound and walked in full by StopScreenSounds; the capacity of 10
        /// is only a sizing hint.
        /// </summary>
        private static List<SoundType> screenSounds = new List<SoundType>( 10 );

        /// <summary>
        /// Keyed by the SoundType's integer value, so each type has at most one tracked Cue.
        /// PlayCue overwrites the entry and StopSound with remove drops it.
        /// </summary>
        private static readonly Dictionary<int, Cue> audioCues = new Dictionary<int, Cue>();
        /// <summary>
        /// Volume change per second for the current fade, set by SetEmotion and scaled by elapsed
        /// seconds in UpdateFade.
        /// </summary>
        private static float                          fadeDelta;
        /// <summary>
        /// Encodes the fade phase: FadeVolume while fading out, MusicVolume while fading back in.
        /// </summary>
        private static float                          targetVolume  = 1;
        /// <summary>
        /// Last volume pushed to the music category, kept between FadeVolume and MusicVolume by the
        /// clamp in UpdateFade.
        /// </summary>
        private static float                          currentVolume = 1;
        /// <summary>
        /// The emotion whose track counts as playing; targetEmotion differs from it only while a
        /// fade is running, and that difference is what makes UpdateFade act.
        /// </summary>
        private static GameEmotion                    emotion       = GameEmotion.Neutral;
        private static GameEmotion                    targetEmotion = emotion;
        private static bool                           playMusic     = true;

        /// <summary>
        /// Gates every SoundType except GameMusic, which PlayMusic gates instead.
        /// </summary>
        public static bool PlaySounds = true;
        /// <summary>
        /// Read from the settings file rather than set by a successful load, and left false if the
        /// load throws before reaching that setting.
        /// </summary>
        public static bool isLoaded   = false;

        #region Properties
        public static bool DefaultPlaySound
        { get; set; }
        public static bool DefaultPlayMusic
        { get; set; }
        public static float FadeVolume
        { get; set; }
        public static float MusicVolume
        { get; set; }
        public static bool PlayMusic 
        { 
            get
            {
                return playMusic;
            }
            set
            {
                playMusic = value;
                // Turning music off stops the GameMusic cue and drops it from audioCues; passing
                // false leaves the GameSound cue playing.
                if( !playMusic )
                    StopGameMusic( false );
            }
        }
        #endregion Properties

        #region Audio Manager Initialize

        /// <summary>
        /// filename is passed to string.Format with the AudioEngine path setting, filling any {0}
        /// placeholder there; the bank paths are used exactly as read.
        /// </summary>
        public static void LoadAudioContent( string filename )
        {
            System.Xml.XmlDocument soundSettings = new System.Xml.XmlDocument();
            // A null resolver keeps the XML loader from fetching external resources while parsing
            // the settings.
            soundSettings.XmlResolver = null;
            // Settings.XML is opened relative to the working directory. These reads sit outside
            // the try, so a missing file or node throws its own exception rather than a
            // SoundException.
            soundSettings.Load( "Settings.XML" );

            bool tempPlayMusic  = Convert.ToBoolean( soundSettings.SelectSingleNode( "Settings/Audio/General/DefaultPlayMusic" ).InnerText );
            DefaultPlaySound    = Convert.ToBoolean( soundSettings.SelectSingleNode( "Settings/Audio/General/DefaultPlaySound" ).InnerText );
            DefaultPlayMusic    = tempPlayMusic;

            // Any failure while building the engine or banks or reading the remaining settings is
            // wrapped in SoundException; fields already assigned keep their values.
            try
            {
#pragma warning disable
                audioEngine = new AudioEngine( string.Format( Convert.ToString( soundSettings.SelectSingleNode( "Settings/Audio/Advanced/AudioEngine" ).InnerText ), filename ) );
                waveBank    = new WaveBank( audioEngine, Convert.ToString( soundSettings.SelectSingleNode( "Settings/Audio/Advanced/WaveBank0" ).InnerText ) );
                waveBankStream = new WaveBank( audioEngine, Convert.ToString( soundSettings.SelectSingleNode( "Settings/Audio/Advanced/WaveBank1" ).InnerText ), 0, 4 );
                soundBank   = new SoundBank( audioEngine, Convert.ToString( soundSettings.SelectSingleNode( "Settings/Audio/Advanced/SoundBank0" ).InnerText ) );
#pragma warning restore 
                //Get audio categories
                audioCategoryMusic  = audioEngine.GetCategory( "Music" );
                audioCategoryEffect = audioEngine.GetCategory( "Effect" );

                //Initalize audio engine
                audioEngine.Update();

                //Get information from settings file
                FadeVolume = Convert.ToSingle( soundSettings.SelectSingleNode( "Settings/Audio/General/FadeVolume" ).InnerText );
                // MathHelper.Clamp in UpdateFade treats FadeVolume as the minimum and MusicVolume
                // as the maximum of the music volume.
                MusicVolume =  Convert.ToSingle( soundSettings.SelectSingleNode( "Settings/Audio/General/MusicVolume" ).InnerText );
                isLoaded = Convert.ToBoolean( soundSettings.SelectSingleNode( "Settings/Audio/Advanced/isLoaded" ).InnerText );
            }
            catch( Exception e )
            {
                throw new SoundException( e );
            }
        }
        
        /// <summary>
        /// Only registers the type for bulk stopping; nothing is played here.
        /// </summary>
        public static void AddStopScreenSound( SoundType soundType )
        {
            screenSounds.Add( soundType );
        }

        /// <summary>
        /// Stops each registered type at once but keeps its Cue in audioCues, because remove is
        /// false. The registration list is not cleared.
        /// </summary>
        public static void StopScreenSounds()
        {
            foreach( var item in screenSounds )
            {
                StopSound( item );
            }
        }
        
        /// <summary>
        /// Stops immediately and keeps the tracked Cue.
        /// </summary>
        public static void StopSound( SoundType type )
        {
            StopSound( type, false );
        }

        #endregion Audio Manager Initialize

        #region Stop sound
        public static void StopSound( SoundType type, bool remove )
        {
            StopSound( type, remove, AudioStopOptions.Immediate );
        }

        /// <summary>
        /// Types without a tracked Cue are ignored. Exceptions from Cue.Stop are logged and
        /// swallowed, and with remove set the entry is still dropped afterwards.
        /// </summary>
        public static void StopSound( SoundType type, bool remove, AudioStopOptions stopOption )
        {
            if( !audioCues.TryGetValue( (int)type, out  Cue audioCue ) )
                return;

            try
            {
                audioCue.Stop( stopOption );
            }
            catch( Exception e)
            {
                Logger.Log( e );
            }

            if( remove )
                audioCues.Remove( (int)type );
        }
        #endregion Stop sound


        /// <summary>
        /// Poll a sound bank onto the system
        /// </summary>
        /// <param name="type"></param>
        public static void PlaySound( SoundType type )
        {
            // && binds tighter than ||, so this reads as either music with PlayMusic off, or any
            // other type with PlaySounds off.
            if( type == SoundType.GameMusic && !PlayMusic || type != SoundType.GameMusic && !PlaySounds )
                return;

            // Fire-and-forget: the Cue is not stored in audioCues, so StopSound cannot reach it
            // later.
            soundBank.PlayCue( type.ToString() );
        }

        /// <summary>
        /// Returns a new Cue named after the enum value; the Cue is neither played nor tracked.
        /// </summary>
        public static Cue GetCue( SoundType type )
        {
            return soundBank.GetCue( type.ToString() );
        }

        public static Cue PlayCue( SoundType type, bool replace = true )
        {
            // A null cueName makes the other overload use the enum name as the cue name.
            return PlayCue( type, null, replace );
        }

        /// <summary>
        /// Music with PlayMusic off returns null without touching audioCues, so callers must handle
        /// null. Other types with PlaySounds off are still created and tracked, but not played.
        /// </summary>
        public static Cue PlayCue( SoundType type, string cueName, bool replace )
        {
            if( type == SoundType.GameMusic && !PlayMusic )
            {
                return null;
            }

            // Music reaching this point is always playable, because the PlayMusic check above has
            // already returned.
            bool playSound  = ( type == SoundType.GameMusic || PlaySounds );

            // With replace false an existing tracked Cue is returned and only resumed if it is
            // prepared and not playing. cueName is ignored in this branch, so a second
            // PlayTitleMusic call keeps the same Cue.
            if( !replace && audioCues.TryGetValue( (int)type, out Cue audioCue ) )
            {
                if( audioCue.IsPlaying == false && audioCue.IsPrepared == true )
                    audioCue.Play();

                return audioCue;
            }
            else
            {
                // Stops the previous Cue for this type at once and forgets it; if there is none,
                // nothing happens.
                StopSound( type, true );

                if( cueName != null )
                    audioCue = soundBank.GetCue( cueName );
                else
                    audioCue = soundBank.GetCue( type.ToString() );

                // Stored even when left unplayed, so a later call with replace false can start it.
                audioCues[ (int)type ] = audioCue;

                if( playSound )
                    audioCue.Play();

                return audioCue;
            }
        }

        /// <summary>
        /// Checks DefaultPlayMusic from the settings; PlayCue still returns null while PlayMusic is
        /// false.
        /// </summary>
        public static void PlayTitleMusic()
        {
            if( DefaultPlayMusic )
            {
                PlayCue( SoundType.GameMusic, GameEmotion.TitleMusic.ToString(), false );
            }
            else
            {
                StopSound( SoundType.GameMusic, true );
            }
        }

        public static void StartGameMusic()
        {
            StartGameMusic( true );
        }

        /// <summary>
        /// Uses the current emotion, not targetEmotion, so during a fade this starts the track
        /// being faded out.
        /// </summary>
        private static void StartGameMusic( bool replace )
        {
            PlayCue( SoundType.GameMusic, emotion.ToString(), replace );
        }

        /// <summary>
        /// The music cue is stopped and dropped from tracking; with stopSound true the GameSound
        /// cue is also stopped but stays in audioCues.
        /// </summary>
        public static void StopGameMusic( bool stopSound )
        {
            StopSound( SoundType.GameMusic, true );
            if( stopSound == true )
            {
                StopSound( SoundType.GameSound );
            }
        }

        /// <summary>
        /// Sets an emotion with the default fade time of 1 second.
        /// </summary>
        /// <param name="emotion"></param>
        public static void SetEmotion( GameEmotion emotion )
        {
            SetEmotion( emotion, 1.0f );
        }

        /// <summary>
        /// Sets an emotion with the time it takes to become audible.
        /// </summary>
        /// <param name="emotion"></param>
        /// <param name="changeTime"></param>
        public static void SetEmotion( GameEmotion emotion, float changeTime )
        {
            // The rate covers the fall from currentVolume to FadeVolume plus the rise back to
            // MusicVolume, so both phases together take about changeTime seconds. Example:
            // currentVolume 1, FadeVolume 0.2, MusicVolume 1 and changeTime 1 give 1.6 per second,
            // which is 0.5 s down and 0.5 s up.
            fadeDelta     = (currentVolume - FadeVolume + MusicVolume - FadeVolume) / changeTime;
            targetEmotion = emotion;
            // Sets UpdateFade into its fade-out phase; a call during a fade recomputes the rate
            // from the present volume. Picking the emotion already in place with no fade running
            // leaves UpdateFade idle.
            targetVolume  = FadeVolume;
        }

        /// <summary>
        /// Updates the audio engine and the music fade.
        /// </summary>
        /// <param name="gameTime">Time elapsed since the last update</param>
        public static void Update( GameTime gameTime )
        {
            // No engine when no audio was loaded, as in the error report.
            if( audioEngine != null )
                audioEngine.Update();
            UpdateFade( gameTime );
        }

        /// <summary>
        /// Fades the music out and back in while the emotion changes.
        /// </summary>
        /// <param name="gameTime"></param>
        private static void UpdateFade( GameTime gameTime )
        {
            // Idle until SetEmotion picks an emotion different from the current one.
            if( emotion == targetEmotion )
                return;

            // The phase is encoded only by targetVolume: FadeVolume means fading out, anything
            // else means fading in.
            if( targetVolume == FadeVolume )
            {
                // At the quiet point the target flips to MusicVolume and the new track replaces
                // the old one, so the switch is heard at the lowest volume.
                if( FadeCompleted() )
                {
                    targetVolume = MusicVolume;
                    // Plays the target emotion's track; emotion itself is only updated when the
                    // rise completes.
                    PlayCue( SoundType.GameMusic, targetEmotion.ToString(), true );
                }
                else
                {
                    // Example: fadeDelta 1.6 and a 1/60 s frame lower the volume by about 0.027.
                    currentVolume -= (float)gameTime.ElapsedGameTime.TotalSeconds * fadeDelta;
                }
            }
            else
            {
                // Once the rise completes, emotion catches up with targetEmotion. Returning here
                // skips the clamp and SetVolume, because the volume already sits at its target.
                if( FadeCompleted() )
                {
                    emotion = targetEmotion;
                    return;
                }
                else
                {
                    currentVolume += (float)gameTime.ElapsedGameTime.TotalSeconds * fadeDelta;
                }
            }

            // The clamp absorbs an overshoot past either bound, which also lets FadeCompleted
            // succeed on the next frame.
            currentVolume = MathHelper.Clamp( currentVolume, FadeVolume, MusicVolume );
            // Only the music category changes, so effects keep their volume during the fade.
            audioCategoryMusic.SetVolume( currentVolume );
        }

        private static bool FadeCompleted()
        {
            // A 0.001 tolerance is used because per-frame float steps rarely land exactly on the
            // target.
            return Math.Abs( targetVolume - currentVolume ) < 0.001f;
        }
    }
}
