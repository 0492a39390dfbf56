using System;

namespace Prilerel
{
	/// <summary>
	/// User has no stereo playback device for audio
	/// </summary>
	public class SoundException : Exception
    {
        /// <summary>
        /// Wraps the audio failure so the original exception stays available as InnerException.
        /// </summary>
        public SoundException(Exception e)
            : base("Xenominer requires system stereo sound for play. Please enable your sound device or install a a sound card to play.", e)
		{
		}
	}
}
