using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Prilerel
{
    /// <typeparam name="T"></typeparam>
    public class HoldTime<T> where T : struct, IComparable
    {
        public float Time { get; set; }
        public T InputItem { get; set; }
        private bool _initialDelay = true;

        /// <summary>
        /// time in milliseconds for repeats after the initial command was issued
        /// </summary>
        public float RepeatTime { get; set; }

        /// <summary>
        /// time in milliseconds after the initial input was received to start the repeat
        /// </summary>
        public float InitialTime { get; set; }

        /// <summary>
        /// create new Bounce Time
        /// </summary>
        public HoldTime()
        {
            this.RepeatTime = 100;
            this.InitialTime = 300;
        }

        /// <summary>
        /// Time accumulates only while the same item is held and not newly pressed. Any other input
        /// restarts the count and the initial delay.
        /// </summary>
        public void Update(T inputItem, bool isNew, float time)
        {
            if (!isNew && this.InputItem.CompareTo(inputItem) == 0)
                this.Time += time;
            else
            {
                this.InputItem = inputItem;
                this.Time = 0;
                _initialDelay = true;
            }
        }

        public bool CheckTime()
        {
            // With the defaults, the first repeat fires after 300 ms and later repeats every 100
            // ms.
            float limit = _initialDelay ? this.InitialTime : this.RepeatTime;

            return (this.Time >= limit);
        }

        public void Reset()
        {
            // Overshoot is kept. Only when this goes below zero is Time zeroed and the repeat
            // delay used from then on; with the defaults, 60 becomes 0.
            this.Time -= this.RepeatTime;

            if (this.Time < 0)
            {
                this.Time = 0;
                _initialDelay = false;
            }
        }
    }
}
