// Stands in for the content reader of the AnimationAux skinned-animation helper, so that a model's
// .xnb can carry a ModelExtra in its Tag.
using Microsoft.Xna.Framework.Content;

namespace AnimationAux
{
    /// <summary>
    /// Reads: skeleton count (int) and that many bone indices (int); clip count (int), then for each
    /// clip its duration (double) and bone count (int), for each bone its name (string) and keyframe
    /// count (int), for each keyframe its time (double), rotation (Quaternion) and translation (Vector3).
    /// </summary>
    public class ModelExtraReader : ContentTypeReader<ModelExtra>
    {
        protected override ModelExtra Read(ContentReader input, ModelExtra existingInstance)
        {
            ModelExtra extra = existingInstance ?? new ModelExtra();

            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
                extra.Skeleton.Add(input.ReadInt32());

            int clipCount = input.ReadInt32();
            for (int c = 0; c < clipCount; c++)
            {
                AnimationClip clip = new AnimationClip();
                clip.Duration = input.ReadDouble();
                int boneCount = input.ReadInt32();
                for (int b = 0; b < boneCount; b++)
                {
                    AnimationClip.Bone bone = new AnimationClip.Bone();
                    bone.Name = input.ReadString();
                    int keyCount = input.ReadInt32();
                    for (int k = 0; k < keyCount; k++)
                    {
                        AnimationClip.Keyframe key = new AnimationClip.Keyframe();
                        key.Time = input.ReadDouble();
                        key.Rotation = input.ReadQuaternion();
                        key.Translation = input.ReadVector3();
                        bone.Keyframes.Add(key);
                    }
                    clip.Bones.Add(bone);
                }
                extra.Clips.Add(clip);
            }
            return extra;
        }
    }
}
