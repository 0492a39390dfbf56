/*
 * Base class for hand-held weapons that spend player power per shot, play positional sound and
 * animate a short recoil. Activate decides whether a shot fires and calls Blast, which plays the
 * cue, calls the EmitBlast hook and starts the recoil. Update runs each frame: it moves the cue
 * with the owner, offsets the gun model along the recoil curve and advances the fire-rate timer.
 * Subclasses adjust behaviour through SetSounds, SetRecoil, CapTime, GetPowerUsage, EmitBlast and
 * ResetTrigger, and Power is saved to and loaded from XML.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SpaceMiner.GameObjects.BotScripts;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameObjects;


using System.Xml.Linq;

namespace SpaceMiner.GameObjects.Items
{
    public abstract class Weapon : PlayerToolBase, ISwitchSelect
    {
        #region Properties

        public float Power { get; private set; }
        protected SoundType PrimarySound { get; set; }
        protected SoundType PrimaryNoSound { get; set; }
        protected SoundType SecondarySound { get; set; }
        protected SoundType SecondaryNoSound { get; set; }
        protected float RecoilMs { get; set; }
        protected Vector3 RecoilDistance { get; set; }
        protected float CapTime { get; set; }

        #endregion

        private DateTime? _doneRecoiling;
        /// <summary>
        /// Starts true so the first shot is never held back. With CapTime at 0 it never changes, so
        /// there is no rate limit.
        /// </summary>
        private bool _capped = true;
        /// <summary>
        /// Milliseconds since the last single shot; UpdateTrigger compares it with CapTime.
        /// </summary>
        private float _trigTime;

        private AudioEmitter emitter = new AudioEmitter();
        private AudioListener listener = new AudioListener();
        private Cue cue;
        
        protected Weapon(string name, float power)
        {
            this.Name = name;
            this.Power = power;
        }

        public override void Initialize()
        {
            HotbarItem = true;
            SetSounds();
            // Default recoil is 0.25 along Z and 0.05 along Y, played over 200 ms.
            SetRecoil(0.25f, 0.05f, 200);

            Crosshairs = "target";
        }

        protected virtual void SetSounds()
        {
            this.PrimarySound = SoundType.GunExplosion; 
            this.PrimaryNoSound = SoundType.GunTriggerClick;
            this.SecondarySound = SoundType.GunCannonTurbo;
            this.SecondaryNoSound = SoundType.GunPdA;
        }

        protected void SetRecoil(float z, float y, float ms)
        {
            RecoilMs = ms;
            // The parameter order is z then y, and the offset never has an X component.
            RecoilDistance = new Vector3(0f, y, z);
        }

        public virtual void Switch(bool select)
        {
            // Falls back to the first player when the weapon has no owner; if there is none
            // either, selecting does nothing.
            if (Owner == null) Owner = Player.PlayerOne;
            if (Owner == null) return;

            Owner.SetTool(select ? this : null);
            Ready(select);
        }

        protected virtual void Recoil()
        {
            var now = DateTime.Now;
            float ms = RecoilMs;
            // While a recoil is still running, the time left is subtracted from RecoilMs. For
            // example, with RecoilMs 200 and 150 ms left, the new recoil ends 50 ms from now.
            if (_doneRecoiling.HasValue) ms = RecoilMs - (float)(_doneRecoiling.Value - now).TotalMilliseconds;
            _doneRecoiling = now.AddMilliseconds(ms);
        }

        public override void Update(GameTime gameTime)
        {
            UpdateSound();
            if (_doneRecoiling.HasValue)
            {
                // Maps the remaining time onto 0..π, so the sine offset is 0 at the shot, peaks at
                // 1 halfway through (100 ms for the default 200) and falls back to 0. Once the
                // time runs out, the offset is zeroed and the recoil cleared.
                float pi = ((float)(_doneRecoiling.Value - DateTime.Now).TotalMilliseconds / RecoilMs) * MathHelper.Pi;
                if (pi < 0) { pi = 0; _doneRecoiling = null; }
                pi = (float)Math.Sin(pi);

                _gunTransform.Translation = _originalGunTransform.Translation + RecoilDistance * pi;
            }

            UpdateTrigger(gameTime);
        }



        public override bool Activate(Player player, GameTime gameTime, float deltaTime, bool primary, PressState pressState, out bool remove)
        {
            remove = false;

            var dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Releasing the button always calls the release hook, even when no shot fires.
            if (pressState == PressState.UP)
            {
                ResetTrigger(false);
            }

            if (IsReadied && _capped)
            {
                // Single-shot weapons fire once per press and charge power. If the player can't
                // pay, Blast still runs with activated false, which plays the empty sound.
                // Continuous weapons fire on every DOWN or DOWNLOOP frame, and this method charges
                // them no power.
                if (!ContinuousFire && pressState == PressState.DOWN)
                {
                    bool activated = player.UsePower(GetPowerUsage(primary));

                    Blast(primary, activated, dt);

                    // Restarts the fire-rate timer, so the next Update sets _capped to false until
                    // CapTime has passed.
                    _trigTime = 0.0f; // start the trigger
                }
                else if (ContinuousFire)
                {
                    if (pressState == PressState.DOWNLOOP || pressState == PressState.DOWN)
                    {
                        Blast(primary, true, dt);
                    }
                }
            }
            // Always reports the press as handled and never asks for removal.
            return true;
        }

        private void UpdateTrigger(GameTime gameTime)
        {
            int ms = gameTime.ElapsedGameTime.Milliseconds;
            // With CapTime at 0 or below, the timer stays idle and _capped keeps its last value.
            if (CapTime > 0)
            {
                _trigTime += ms;
                _capped = _trigTime > CapTime;
            }
        }

        /// <summary>
        /// Extend this to do special stuff on trigger release, such as having a shell drop after trigger release
        /// </summary>
        public virtual void ResetTrigger(bool triggerDown)
        {

        }

        protected virtual void Blast(bool primary, bool activated, float dt)
        {
            PlaySound(primary, activated);
            EmitBlast(primary, activated, dt);
            Recoil();
        }

        public virtual void EmitBlast(bool primary, bool activated, float dt)
        {

        }

        protected void UpdateSound()
        {
            if (cue == null) return;
            if (Owner == null) return;
            GameWorld world = GameWorld.GAMEWORLD;
            if (world == null)
                return;

            // With sound turned off, the listener sits at the origin instead of at the player. Its
            // orientation always follows the first player's camera, whichever player owns the
            // weapon.
            if (AudioManager.PlaySounds)
            {
                listener.Position = Player.PlayerOne.PlayerController.Position;
            }
            else
            {
                listener.Position = Microsoft.Xna.Framework.Vector3.Zero;
            }

            listener.Forward = Player.PlayerOne.PlayerController.Camera.LookVector;
            listener.Up = -Player.PlayerOne.PlayerController.PersonalDown;

            emitter.Position = ((WorldAvatar)Owner).Position;
            cue.Apply3D(listener, emitter);
        }

        protected virtual void PlaySound(bool primary, bool activated)
        {
            if (!activated)
            {
                // The cue is kept so UpdateSound can keep moving it with the owner while it plays.
                cue = AudioManager.GetCue(primary ? PrimaryNoSound : SecondaryNoSound);
            }
            else
            {
                cue = AudioManager.GetCue(primary ? PrimarySound : SecondarySound);
            }

            if (cue != null)
            {
                cue.Apply3D(listener, emitter);
                cue.Play();
            }
        }

        protected virtual float GetPowerUsage(bool primary)
        {
            return this.Power;
        }

        public Weapon()
        {
        }


        #region Serializer

        public override XElement Serialize(string elementName)
        {
            var element = base.Serialize(elementName);
            element.Add(new XAttribute("Power", this.Power));
            return element;
        }

        public override void Deserialize(XElement element)
        {
            base.Deserialize(element);
            // Falls back to 5 when the attribute is absent.
            this.Power = XmlUtils.GetFloatAttribute(element, "Power", 5f);
        }

        #endregion
    }
}
