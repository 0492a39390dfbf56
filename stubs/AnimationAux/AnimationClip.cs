// Stands in for AnimationClip of the AnimationAux skinned-animation helper (outside XNA code that no
// package serves): only the members the engine's AnimationPlayer reads.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AnimationAux
{
    /// <summary>
    /// One animation: for each animated bone, its keyframes in time order. Times are in seconds.
    /// </summary>
    public class AnimationClip
    {
        /// <summary>
        /// One pose of a bone: its rotation and translation relative to its parent at Time.
        /// </summary>
        public class Keyframe
        {
            public double Time;
            public Quaternion Rotation;
            public Vector3 Translation;
        }

        /// <summary>
        /// The keyframes of the model bone with the same name.
        /// </summary>
        public class Bone
        {
            public string Name = "";
            public List<Keyframe> Keyframes = new List<Keyframe>();
        }

        public double Duration;
        public List<Bone> Bones = new List<Bone>();
    }
}
