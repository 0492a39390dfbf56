using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace ModelPipeline
{
    /// <summary>
    /// ModelProcessor with SkinnedEffect materials, whose model Tag carries what AnimatedModel
    /// reads from it (AnimationAux.ModelExtra): the model bone indices of the skeleton and the clips.
    /// </summary>
    [ContentProcessor(DisplayName = "Placeholder Skinned Processor")]
    public class PlaceholderSkinnedProcessor : ModelProcessor
    {
        public override MaterialProcessorDefaultEffect DefaultEffect
        {
            get { return MaterialProcessorDefaultEffect.SkinnedEffect; }
            set { }
        }

        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            BoneContent skeleton = MeshHelper.FindSkeleton(input);
            ModelContent model = base.Process(input, context);

            var extra = new ModelExtraContent();
            foreach (BoneContent bone in MeshHelper.FlattenSkeleton(skeleton))
                extra.Skeleton.Add(model.Bones.First(b => b.Name == bone.Name).Index);
            foreach (AnimationContent animation in skeleton.Animations.Values)
            {
                var clip = new ModelExtraContent.Clip { Name = animation.Name, Duration = animation.Duration.TotalSeconds };
                foreach (KeyValuePair<string, AnimationChannel> channel in animation.Channels)
                {
                    var bone = new ModelExtraContent.ClipBone { Name = channel.Key };
                    foreach (AnimationKeyframe key in channel.Value)
                    {
                        key.Transform.Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation);
                        bone.Keyframes.Add(new ModelExtraContent.Keyframe { Time = key.Time.TotalSeconds, Rotation = rotation, Translation = translation });
                    }
                    clip.Bones.Add(bone);
                }
                extra.Clips.Add(clip);
            }
            model.Tag = extra;
            return model;
        }
    }
}
