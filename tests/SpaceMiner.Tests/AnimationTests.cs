using System;
using AnimationAux;
using Microsoft.Xna.Framework;
using Prilerel.Primitive.Animated;
using Xunit;

namespace SpaceMiner.Tests
{
    public class AnimationTests
    {
        // Bone 0 of a clip is pinned to its first translation, so the animated bone is the second.
        static AnimationClip TwoKeyClip()
        {
            AnimationClip clip = new AnimationClip { Duration = 1.0 };
            clip.Bones.Add(new AnimationClip.Bone { Name = "root", Keyframes = { new AnimationClip.Keyframe { Rotation = Quaternion.Identity } } });
            clip.Bones.Add(new AnimationClip.Bone { Name = "arm", Keyframes = {
                new AnimationClip.Keyframe { Time = 0, Rotation = Quaternion.Identity, Translation = Vector3.Zero },
                new AnimationClip.Keyframe { Time = 1, Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.PiOver2), Translation = new Vector3(2, 0, 0) } } });
            return clip;
        }

        [Fact]
        public void PlayerHalfWaySetsTheBoneHalfWayBetweenKeyframes()
        {
            AnimatedModel model = new AnimatedModel();
            Bone arm = new Bone("arm", Matrix.Identity, null);
            model.Bones.Add(arm);
            AnimationPlayer player = new AnimationPlayer(TwoKeyClip(), model, 0, 30);

            player.Update(new GameTime(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.5)));
            arm.ComputeAbsoluteTransform();

            Matrix expected = Matrix.CreateRotationZ(MathHelper.PiOver4) * Matrix.CreateTranslation(1, 0, 0);
            Assert.Equal(0.5f, player.Position);
            Assert.Equal(expected.Translation.X, arm.AbsoluteTransform.Translation.X, 4);
            Assert.Equal(expected.Right.X, arm.AbsoluteTransform.Right.X, 4);
            Assert.Equal(expected.Right.Y, arm.AbsoluteTransform.Right.Y, 4);
        }

        [Fact]
        public void SegmentPlayerStopsAtItsEndFrame()
        {
            AnimationPlayer player = new AnimationPlayer(TwoKeyClip(), new AnimatedModel(), 0, 15);

            player.UpdateDPos(0.6f);

            Assert.Equal(0.5f, player.Position);
            Assert.False(player.isPlaying);
        }
    }
}
