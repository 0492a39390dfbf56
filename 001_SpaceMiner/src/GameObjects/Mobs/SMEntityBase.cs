/*
 * Shared base for mob entities: Update moves entities owned by another client from network data,
 * then runs UpdateSound, which plays at most one positional cue per entity at a time. Intersect
 * tests a ray against the entity's model, and NonAnimatedEntity draws that model without
 * animation. Subclasses must assign _model before Draw or Intersect run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using SpaceMiner;
using SpaceMiner.GameObjects;
using AiLab.EntityObjects;
using AiLab.WorldModel;
using SpaceMiner.GameObjects.Mobs;
using ZalbeTo;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Mobs
{
    public class SMEntityBase : EntityBase
    {
        public SMEntityBase()
        {

        }

        public virtual void Draw(Player player, GameWorld world)
        { 
            
        }

        public virtual void Update(GameTime gameTime)
        {
            // Entities controlled by this client keep their own position; only remote-controlled
            // ones take network updates.
            if (_clientControllerID != LifeManager.ClientID)
                UpdatePositionNetwork(gameTime);

            UpdateSound();
            
        }

        protected Microsoft.Xna.Framework.Audio.Cue soundCue;

        protected AnimationType LastAnimation = AnimationType.Idle;

        private AudioListener audioListener = new AudioListener();
        private AudioEmitter audioEmitter = new AudioEmitter();

        /// <summary>
        /// Requested sound: once no cue is held, it is played and then reset to None.
        /// </summary>
        protected SoundType queuedSound = SoundType.None;

        public override void UpdateSound()
        {
            if (!Prilerel.Audio.AudioManager.PlaySounds)
                return;

            // A new cue starts only when none is held, so a sound queued while another plays waits
            // until the old cue has been released.
            if (soundCue == null)
            {
                if (queuedSound != SoundType.None)
                {
                    soundCue = Prilerel.Audio.AudioManager.GetCue(queuedSound);
                    // The listener sits at PlayerOne's controller, faces the camera look vector,
                    // and has up opposite the personal down direction; 3D positioning is applied
                    // once, when the cue starts.
                    audioListener.Position = Player.PlayerOne.PlayerController.Position;
                    audioListener.Forward = Player.PlayerOne.PlayerController.Camera.LookVector;
                    audioListener.Up = -Player.PlayerOne.PlayerController.PersonalDown;

                    // Position the sound emitter
                    audioEmitter.Position = this.Position;

                    // Apply 3D positioning to the cue
                    soundCue.Apply3D(audioListener, audioEmitter);
                    
                    // Play the sound
                    soundCue.Play();

                    queuedSound = SoundType.None;
                }
                else
                    return;
            }

            // Dropping a finished cue lets the next call start any queued sound, one update after
            // the previous one ends.
            if (!soundCue.IsPlaying)
            {
                soundCue = null;
            }
        }

        public override EntityBase Clone(int id, Vector3 pos)
        {
            throw new System.Exception("You forgot to implement clone on your alien");
        }

        public override bool Intersect(Ray ray, Vector3 playerPosition, float rayLength, ref Vector3 hitPoint, 
            ref Vector3 hitNormal)
        {
            // The world matrix is offset by playerPosition, so the ray must be given in the same
            // player-relative space.
            Matrix mat = Matrix.CreateWorld(Position - playerPosition, Rotation, Vector3.Up);
            return _model.Intersect(ray, mat, rayLength, ref hitPoint, ref hitNormal, false);
        }

        protected BaseModel _model;
    }

    public class NonAnimatedEntity : SMEntityBase
    {
        public NonAnimatedEntity() { }

        public override void Draw(Player player, GameWorld world)
        {
            Vector3 intermediary = Vector3.Transform(new Vector3(0, 0.1f, 0), Player.PlayerOne.PlayerController.Camera.cameraRotation);
            Vector3.Normalize(Player.PlayerOne.PlayerController.Camera.LookVector + Player.PlayerOne.PlayerController.PersonalDown * .2f);
            
            float lightScale;
            Color lightColor = new Color(Player.PlayerOne.GetLightColor(out lightScale));

            Matrix entityWorld = Matrix.CreateWorld(Position - player.PlayerController.Camera.position, Rotation, Vector3.Up);

            Vector3 pos;
            if (thePath != null)
                pos = thePath.Position().asVector3();
            else
                pos = Position;

            // The model is drawn with a translation-only matrix relative to PlayerOne's camera, so
            // Rotation has no effect on what is rendered.
            Matrix world2 = Matrix.CreateTranslation(this.Position - Player.PlayerOne.PlayerController.Camera.position);
            _model.Render(Player.PlayerOne.PlayerController.Camera.viewMatrix, Player.PlayerOne.PlayerController.Camera.projectionMatrix, world2);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
