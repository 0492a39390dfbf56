using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ModelPipeline
{
    /// <summary>
    /// Build-time form of the skinned model's Tag (AnimationAux.ModelExtra at run time), written by ModelExtraWriter.
    /// </summary>
    public class ModelExtraContent
    {
        public List<int> Skeleton = new List<int>();
        public List<Clip> Clips = new List<Clip>();

        public class Clip
        {
            public string Name;
            public double Duration;
            public List<ClipBone> Bones = new List<ClipBone>();
        }

        public class ClipBone
        {
            public string Name;
            public List<Keyframe> Keyframes = new List<Keyframe>();
        }

        public class Keyframe
        {
            public double Time;
            public Quaternion Rotation;
            public Vector3 Translation;
        }
    }
}
