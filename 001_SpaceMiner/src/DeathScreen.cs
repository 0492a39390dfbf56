/*
 * Runs a seven-second death countdown over a fully faded dialog. Update lowers the timer each
 * frame and rebuilds the centred "Respawn in N" text only when the whole second changes, then
 * switches to a press-ENTER prompt and stops. HandleInput calls Respawn on player one once the
 * transition position is 0, and after the countdown ends a menu select resets the world respawn
 * state and closes the screen. DrawScreen only draws the text and position that Update last built.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Screens;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    public class DeathScreen : BlueDialog
    {
        /// <summary>
        /// Set once the countdown passes zero; it freezes Update and unlocks the exit input.
        /// </summary>
        private bool _screenComplete;
        private Vector2 textPosition;
        private int lastSecond;
        /// <summary>
        /// Milliseconds left before the prompt appears.
        /// </summary>
        private float countDown = 7000f;
        private readonly StringBuilder countDownString = new StringBuilder(30);

        public DeathScreen()
            : base("You have died")
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.2);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.8);
            this.FadeBackground = 1f;
            this.ShowClose = false;
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Runs on every input pass while the transition position is 0 and the player has no
            // hit points.
            if (this.TransitionPosition == 0 && Player.PlayerOne.HitPoints <= 0)
            {
                Player.PlayerOne.Respawn(gameTime);
            }

            if (this._screenComplete)
            {
                PlayerIndex playerIndex;
                if (input.IsMenuSelect(this.ControllingPlayer, out playerIndex) && this.TransitionPosition == 0)
                {
                    GameWorld.ResetRespawn();
                    this.ExitScreen();
                }
            }
            return;

        }

        protected override void Update(GameTime gameTime)
        {
            if (this._screenComplete)
                return;

            this.countDown -= gameTime.ElapsedGameTime.Milliseconds;
            // The cast happens before the integer division, so 6983 ms gives 6 and the text reads
            // "Respawn in 7"; from 999 down to 0 ms it reads "Respawn in 1".
            int curSecond = (int)this.countDown / 1000;
            bool setPosition = false;
            if (this.lastSecond != curSecond)
            {
                this.lastSecond = curSecond;
                this.countDownString.Set("Respawn in ");
                this.countDownString.AppendNumber(lastSecond + 1);
                setPosition = true;
            }

            if (this.countDown < 0)
            {
                this.countDownString.Set("Press ENTER to respawn");
                this._screenComplete = true;
                setPosition = true;
            }

            // Centring is recomputed only when the text changed.
            if (setPosition)
                this.textPosition = new Vector2(CenterHorizontal(this.countDownString), CenterVertical(this.countDownString));
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            SpriteBatch.DrawShadowString(
                    Font,
                    this.countDownString,
                    this.textPosition,
                    Scale,
                     TextColor,
                     this.TransitionAlpha);
        }
    }
}
