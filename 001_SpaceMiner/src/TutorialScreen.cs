/*
 * One page of a tutorial, shown as a blue popup. When content loads, the message is word-wrapped
 * to the dialog's inner width. It is then typed out one character every 30 milliseconds, with a
 * random lowercase letter trailing the revealed text. A select, by the A button or a left click,
 * first completes the text and then asks the owning TutorialSet for the next page. A cancel tells
 * the owner to finish. Input is ignored until the screen has been active for half a second.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects;
using Prilerel.AwardSystem;

namespace SpaceMiner
{
    public class TutorialScreen : BlueDialog
    {
        private const double TimePerChar = 30;
        private readonly TutorialSet _owner;
        private string _text;
        private readonly StringBuilder _message;
        private int _messageCursor;
        private Vector2 _textPosition;
        private float _time;
        private bool _advance;
        private bool _once;
        /// <summary>
        /// This starts one character's time below zero, so the first character appears only after
        /// more than 30 ms have built up.
        /// </summary>
        private double _timeforChar = -TimePerChar;

        public TutorialScreen(string title, string message, TutorialSet owner) : base(title)
        {
            base.FadeBackground = .75f;
            _text = message;
            _message = new StringBuilder(message.Length + 1);
            _owner = owner;
            base.TransitionOnTime = TimeSpan.Zero;
            base.TransitionOffTime = TimeSpan.FromMilliseconds(10);
        }

        public void SetTransitionOn()
        {
            base.TransitionOnTime = TimeSpan.FromSeconds(.5);
        }

        public void SetTransitionOff()
        {
            base.TransitionOffTime = TimeSpan.FromSeconds(.5);
        }

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-next");
            AddDisplayButton("B", "b-exit");

            base.LoadContent();
            // Wrapping uses InnerBounds after base.LoadContent and keeps a 20-pixel margin on each
            // side.
            var width = base.InnerBounds.Width - 40;
            _text = WordWrapper.WrapText(base.Font, _text, width, GameScreen.Scale);
            _textPosition = new Vector2(base.InnerBounds.X + 20, base.InnerBounds.Y + 20);
        }

        protected override void Update(GameTime gameTime)
        {
            // _time only grows while the screen is active, so the half-second input delay counts
            // from activation.
            if (base.ScreenState != ScreenState.Active) { return; }
            _time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Once the whole text is shown, only the timer keeps advancing.
            if (_messageCursor == _text.Length) { return; }

            // A select made before the text is complete jumps straight to the full text.
            if (_advance && _messageCursor < _text.Length)
            {
                _messageCursor = _text.Length;
                _message.Set(_text);
                return;
            }
            _timeforChar += gameTime.ElapsedGameTime.TotalMilliseconds;

            // One frame can reveal several characters. For example, -10 plus a 70 ms frame gives
            // 60, so the loop runs twice, ending at 0 with two more characters shown.
            while (_timeforChar > 0)
            {
                _timeforChar -= TimePerChar;
                _messageCursor++;
            }
            _message.Set(_text);
            if (_messageCursor < _message.Length)
            {
                // The message is cut back to the cursor, leaving only the revealed part of the
                // wrapped text.
                _message.Length = _messageCursor;
            }
            if (_messageCursor < _text.Length)
            {
               _message.Append((char)('a' + GlobalHelpers.GlobalRandom.Next(0, 26)));
            }
            else
            {
                // Once the end is reached, _advance is set, so the next select moves on instead of
                // completing the text.
                _advance = true;
            }
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
			
			// On the first input call only, the player's held tool, if it is a BasicMinerTool, has
			// its primary reset.
			if (!_once)
			{
				_once = true;
				var tool = Player.PlayerOne.GetTool() as BasicMinerTool;
				if (tool != null)
				{
					tool.ResetPrimary();
				}
			}
            // Input is ignored during the first half second of active time.
            if (_time < .5f) {  return; }
            base.HandleInput(gameTime, input);
            if (input.IsMouseButtonLeftClicked())
            {
                bool disabled;
                // A left click is handled as a select, passing PlayerIndex.Two; the disabled
                // result is not used.
                this.OnSelect(PlayerIndex.Two, out disabled);
            }
        }

        protected override void OnCancel(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            _advance = true;
            AudioManager.PlaySound(SoundType.MenuSettingsChange);
            // Cancel also sets _advance, so the typing sound stops on the next drawn frame.
            _owner.FinishShow();
        }

        protected override bool OnSelect(Microsoft.Xna.Framework.PlayerIndex playerIndex, out bool disabled)
        {
            // On text that is not yet complete, the first select only sets _advance, which Update
            // turns into the full text. The next select goes on to the owner's next page.
            if (_advance)
            {
                AudioManager.PlaySound(SoundType.MenuSettingsChange);
                _owner.NextScreen();
            }
            else
            {
                _advance = true;
            }
            disabled = false;
            return true;
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);

            base.SpriteBatch.DrawShadowString(base.Font, _message, _textPosition, GameScreen.Scale, TextColor, base.TransitionAlpha);
            // No sound is touched until the screen has had at least one active update.
            if (_time < 0.0001) {  return; }
            // The MenuAccess sound is played each drawn frame while the text is typing, and
            // stopped once _advance is set.
            if (_advance)
            {
                AudioManager.StopSound(SoundType.MenuAccess);
            }
            else
            {
                AudioManager.PlaySound(SoundType.MenuAccess);
            }

            
        }
    }
}
