/*
 * A repeating delay timer: callers feed it elapsed time, and when the accumulated time passes
 * Delay it invokes OnTime and keeps the remainder for the next period.
 */
using System;
using Microsoft.Xna.Framework;

namespace Prilerel
{
    public class Timer
    {
        private double currentTime;
        /// <summary>
        /// Defaults to false, so a new timer counts on Update even if Start was never called.
        /// </summary>
        public bool Stopped { get; private set; }
        public double Delay { get; set; }
        public Action OnTime { get; set; }

        public void Start()
        {
            // A non-positive Delay leaves the Stopped state unchanged.
            if (Delay <= 0)
                return;

            Stopped = false;
        }

        public void Stop()
        {
            Stopped = true;
        }

        public void Update(GameTime gameTime)
        {
            this.Update(gameTime.ElapsedGameTime.TotalMilliseconds);
        }

        public void Update(double time)
        {
            if (Stopped)
                return;
            currentTime += time;

            // Fires at most once per call, even if several delays have passed. With Delay 100 and
            // steps of 60, the time goes to 60, then 120, which fires and leaves 20.
            if (currentTime > Delay)
            {
                currentTime -= Delay;
                try
                {
                    OnTime();
                }
                catch (Exception e)
                {
                    // An exception from OnTime is logged and stops the timer until Start is called
                    // again.
                    Logger.Log(e);
                    this.Stop();
                }
            }
        }
    }
}
