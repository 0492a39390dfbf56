/*
 * Plays a sequence of textures as a screen background, moving one frame forward on each timer tick
 * so the whole sequence spans the given total time. When the sequence ends it either loops back to
 * the first frame or stops on the last one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Prilerel.Screens.Menu
{
    public class AnimationBackground : ScreenBackground
    {
        private int _curIndex;
        private readonly Texture2D[] backgrounds;
        private readonly Timer timer;

        public bool Wrap { get; set; }

        public bool IsComplete
        {
            // _curIndex reaches the array length only when Wrap is off. OnTimer then stops the
            // timer and returns before indexing, so the last frame stays shown.
            get { return _curIndex == backgrounds.Length; }
        }

        public AnimationBackground(Texture2D[] backgrounds, double time) : base(backgrounds[0])
        {
            this.backgrounds = backgrounds;
            // Delay is the time per frame, for example 2.0 over 4 frames gives 0.5 per frame.
            timer = new Timer { Delay = time / this.backgrounds.Length, OnTime = OnTimer };
        }

        public void Update(GameTime gameTime)
        {
            timer.Update(gameTime);
        }

        private void OnTimer()
        {
            if (++_curIndex == backgrounds.Length)
            {
                if (Wrap)
                {
                    _curIndex = 0;
                }
                else
                {
                    timer.Stop();
                    return;
                }
            }

            Backplate = backgrounds[_curIndex];
        }

        public override BaseBackground Clone()
        {
            // The constructor takes the total time, so the per-frame delay is multiplied back by
            // the frame count.
            return new AnimationBackground(backgrounds, timer.Delay * backgrounds.Length);
        }
    }
}
