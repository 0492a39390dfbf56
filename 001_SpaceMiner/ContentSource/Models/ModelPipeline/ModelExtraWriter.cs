using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace ModelPipeline
{
    /// <summary>
    /// Writes the Tag in the layout AnimationAux.ModelExtraReader (stubs/AnimationAux) reads: the
    /// skeleton's bone indices, then each clip's duration and bones, each bone's name and keyframes
    /// (time, rotation, translation).
    /// </summary>
    [ContentTypeWriter]
    public class ModelExtraWriter : ContentTypeWriter<ModelExtraContent>
    {
        protected override void Write(ContentWriter output, ModelExtraContent value)
        {
            output.Write(value.Skeleton.Count);
            foreach (int bone in value.Skeleton)
                output.Write(bone);
            output.Write(value.Clips.Count);
            foreach (ModelExtraContent.Clip clip in value.Clips)
            {
                output.Write(clip.Duration);
                output.Write(clip.Bones.Count);
                foreach (ModelExtraContent.ClipBone bone in clip.Bones)
                {
                    output.Write(bone.Name);
                    output.Write(bone.Keyframes.Count);
                    foreach (ModelExtraContent.Keyframe key in bone.Keyframes)
                    {
                        output.Write(key.Time);
                        output.Write(key.Rotation);
                        output.Write(key.Translation);
                    }
                }
            }
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "AnimationAux.ModelExtra, AnimationAux";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "AnimationAux.ModelExtraReader, AnimationAux";
        }
    }
}
