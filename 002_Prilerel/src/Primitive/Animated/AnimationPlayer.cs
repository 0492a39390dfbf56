/*
 * Plays one time segment of an AnimationClip on an AnimatedModel. It keeps one BoneAnim for each
 * clip bone. Each BoneAnim tracks the pair of keyframes around the current time and writes its
 * interpolated pose into the model bone of the same name. Setting Position caps the time at the
 * clip duration and pushes it into every BoneAnim. UpdateDPos advances Position by elapsed
 * seconds, then wraps, holds or clamps it at the segment end depending on Looping and
 * LoopLastFrame. The segment bounds are frame numbers divided by 30; the constructors and
 * ReInitialize set them and then Rewind to SegmentStart.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
using AnimationAux;
#endregion

namespace Prilerel.Primitive.Animated {
  public class AnimationPlayer {
    #region Private class BoneAnim
    /// <summary>
    /// Cursor into one bone's keyframe list: keyframeIndex selects CurrentKeyframe, and
    /// NextKeyframe is the following keyframe, or the same object when the index is the last one.
    /// </summary>
    private class BoneAnim {
      public BoneAnim(AnimationClip.Bone bone) {
        Bone = bone;
        UpdateKeyFrames();
        // animBone is still null at this point, so this Update only computes rotation and
        // translation; nothing reaches the model until FindAnimBone has run.
        Update(.0f);
      }

      AnimationClip.Bone bone;
      public AnimationClip.Bone Bone { get { return bone; } set { bone = value; } }

      int keyframeIndex;

      Bone animBone;
      public Bone AnimBone { get { return animBone; } }

      public bool animatedBoneUpdated;

      Quaternion rotation;
      public Vector3 translation;
      public AnimationClip.Keyframe CurrentKeyframe;
      public AnimationClip.Keyframe NextKeyframe;

      public void Update(float time) {
        List<AnimationClip.Keyframe> keyframes = Bone.Keyframes;

        if (keyframes.Count == 0)
          return;

        // Steps the index backward while the time is before the current keyframe, so seeking back
        // (for example a Rewind or a loop wrap) lands on the right pair; each step refreshes both
        // keyframes.
        while (keyframeIndex > 0 && time < CurrentKeyframe.Time) {
          keyframeIndex--;
          UpdateKeyFrames();
        }

        // Stops at Count - 2 so that NextKeyframe stays a separate later keyframe; with a single
        // keyframe the bound is -1 and the loop never runs.
        while (keyframeIndex < Bone.Keyframes.Count - 2 && time >= NextKeyframe.Time) {
          keyframeIndex++;
          UpdateKeyFrames();
        }

        // This is a reference comparison, true only when the index sits on the last keyframe, as
        // with a one-keyframe bone.
        if (CurrentKeyframe == NextKeyframe) {
          rotation = CurrentKeyframe.Rotation;
          translation = CurrentKeyframe.Translation;
        }
        else {
          // Fraction of the way from the current keyframe to the next: keyframes at 0.5 and 1.0
          // with time 0.75 give amount 0.5.
          float amount = (float)((time - CurrentKeyframe.Time) / (NextKeyframe.Time - CurrentKeyframe.Time));
          rotation = Quaternion.Slerp(CurrentKeyframe.Rotation, NextKeyframe.Rotation, amount);
          translation = Vector3.Lerp(CurrentKeyframe.Translation, NextKeyframe.Translation, amount);
        }

        // The flag is set even when no model bone matched the name.
        animatedBoneUpdated = true;
        if (animBone == null)
          return;
        // Bone transform is the rotation matrix with its translation row overwritten by the
        // interpolated translation.
        Matrix S_Matrix = Matrix.CreateFromQuaternion(rotation);
        S_Matrix.Translation = translation;
        animBone.SetCompleteTransform(S_Matrix);
      }

      private void UpdateKeyFrames() {
        if (Bone.Keyframes.Count > 0) {
          CurrentKeyframe = Bone.Keyframes[keyframeIndex];

          if (keyframeIndex == Bone.Keyframes.Count - 1)
            NextKeyframe = CurrentKeyframe;
          else
            NextKeyframe = Bone.Keyframes[keyframeIndex + 1];
        }
        else {
          CurrentKeyframe = null;
          NextKeyframe = null;
        }
      }

      /// <summary>
      /// Looks the bone up in the model by name; a null result leaves this BoneAnim computing
      /// values that are never applied.
      /// </summary>
      public void FindAnimBone(AnimatedModel m) {
        int dummyBoneIndex = 0;
        animBone = m.FindBone(Bone.Name, ref dummyBoneIndex);
      }
    }
    #endregion

    public bool Looping;
    public bool LoopLastFrame;
    public float SegmentStart;
    public float SegmentEnd;

    float position;
    public float Position {
      get { return position; }
      // Only values above Duration are capped; negative values pass through. Every set resamples
      // all bones, including the += in UpdateDPos.
      set {
        if (value > Duration)
          value = Duration;
        position = value;
        foreach (BoneAnim anim in boneAnims) {
          anim.Update(position);
        }
      }
    }

    AnimationClip clip;
    public AnimationClip Clip {
      get { return clip; }
    }
    public float Duration { get { return (float)clip.Duration; } }

    BoneAnim[] boneAnims;
    int BoneCount;

    AnimatedModel model;
    public AnimatedModel Model { get { return model; } }

    /// <summary>
    /// we will not play once we get to end of segment, unless we are looping
    /// </summary>
    public bool isPlaying {
      // True while looping or before SegmentEnd. With the two-argument constructor SegmentEnd
      // stays 0, so a non-looping player reports false from the start.
      get {
        return Looping || Position < SegmentEnd;
      }
    }

    /// <summary>
    /// The two-argument constructor runs first and rewinds to 0; the segment is then set and
    /// rewound again. For example, frames 30 to 90 become 1.0 to 3.0 seconds.
    /// </summary>
    public AnimationPlayer(AnimationClip clip, AnimatedModel model, int frameStart, int frameEnd) : this(clip, model) {
      // 30 is the frames per second for these animations
      SegmentStart = (float)frameStart / 30.0f;
      SegmentEnd = (float)frameEnd / 30.0f;
      Rewind();
    }

    #region Public methods

    /// <summary>
    /// Constructs a new animation player.
    /// </summary>
    public AnimationPlayer(AnimationClip clip, AnimatedModel model) {
      this.clip = clip;
      this.model = model;

      BoneCount = clip.Bones.Count;
      boneAnims = new BoneAnim[BoneCount];

      for (int i = 0; i < boneAnims.Length; i++) {
        // For the first bone only, every keyframe's translation is replaced with that of its first
        // keyframe. This pins that bone's position and changes the keyframe objects held by the
        // clip itself.
        if (i == 0) {
          Vector3 trans = clip.Bones[i].Keyframes[0].Translation;
          foreach (AnimationClip.Keyframe keyframe in clip.Bones[i].Keyframes) {
            keyframe.Translation = trans;
          }
        }
        boneAnims[i] = new BoneAnim(clip.Bones[i]);
        boneAnims[i].FindAnimBone(model);
      }

      Rewind();
    }

    /// <summary>
    /// Rewind (Restart animation from segment start). 
    /// </summary>
    public void Rewind() {
      this.Position = SegmentStart;
    }

    /// <summary>
    /// Advances the time position on timer tick and loop animation
    /// </summary>
    public void Update(GameTime gameTime) {
      UpdateDPos((float)gameTime.ElapsedGameTime.TotalSeconds);
    }
    /// <summary>
    /// pos is a time step in seconds. &amp;&amp; binds tighter than ||, so reaching Duration
    /// triggers the loop or hold even when SegmentEnd is 0. Example with SegmentEnd 2.0: 1.98 +
    /// 0.05 = 2.03 goes back to SegmentStart when Looping is set, and to 2.0 when only
    /// LoopLastFrame is set or neither is set.
    /// </summary>
    public void UpdateDPos(float pos) {
      this.Position += pos;

      // Reaching the segment end or Duration restarts at SegmentStart only while looping.
      if (Looping && (SegmentEnd != 0 && Position >= SegmentEnd || Position >= Duration)) {
        this.Position = SegmentStart;
      }
      else if (LoopLastFrame && (SegmentEnd != 0 && Position >= SegmentEnd || Position >= Duration)) {
        this.Position = SegmentEnd;
      }
      else if (Position >= SegmentEnd) {
        this.Position = SegmentEnd;
      }
    }

    /// <summary>
    /// Mask components of 1 take the first keyframe's value and components of 0 keep their own.
    /// With mask (1,0,1), X and Z become keyframe 0's values and Y is unchanged. Bone poses reflect
    /// this on the next Position set.
    /// </summary>
    public void NormalizeKeyframeTranslationForBone(int boneIndex, Vector3 translationMask) {
      Vector3 normalValue = Clip.Bones[boneIndex].Keyframes[0].Translation;
      Vector3 normalMask = Vector3.One - translationMask;
      for (int i = 0; i < Clip.Bones[boneIndex].Keyframes.Count; i++) {
        Clip.Bones[boneIndex].Keyframes[i].Translation =
          Clip.Bones[boneIndex].Keyframes[i].Translation * normalMask +
          normalValue * translationMask;
      }
    }

    #endregion Public methods

    /// <summary>
    /// Only the model reference changes here; the BoneAnims keep the bones that FindAnimBone found
    /// in the model given to the constructor.
    /// </summary>
    public void ReInitialize(AnimatedModel model, int frameStart, int frameEnd) {
      // 30 is the frames per second for these animations
      SegmentStart = (float)frameStart / 30.0f;
      SegmentEnd = (float)frameEnd / 30.0f;
      this.model = model;
      Rewind();
    }
  }
}
