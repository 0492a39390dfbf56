// Stands in for Bone of the AnimationAux skinned-animation helper (outside XNA code that no package
// serves): one bone of a model's hierarchy as the engine's AnimatedModel and AnimationPlayer use it.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AnimationAux
{
    /// <summary>
    /// A model bone. Its transform relative to its parent is the animated scale, rotation and
    /// translation applied before the bind transform; all three are the identity in the bind pose,
    /// so Translation is the bone's offset from where the bind pose puts it.
    /// </summary>
    public class Bone
    {
        private Matrix bindTransform;
        private Vector3 scale = Vector3.One;
        private Quaternion rotation = Quaternion.Identity;

        public string Name;
        public Bone Parent;
        public List<Bone> Children = new List<Bone>();
        public Vector3 Translation = Vector3.Zero;

        /// <summary>
        /// Bone to model space, as of the last ComputeAbsoluteTransform.
        /// </summary>
        public Matrix AbsoluteTransform;

        /// <summary>
        /// Model space to bone space in the bind pose, so SkinTransform * AbsoluteTransform is the
        /// identity until the bone moves.
        /// </summary>
        public Matrix SkinTransform;

        /// <summary>
        /// The parent must have been made first, because the bind pose is computed here from it.
        /// </summary>
        public Bone(string name, Matrix bindTransform, Bone parent)
        {
            this.Name = name;
            this.bindTransform = bindTransform;
            this.Parent = parent;
            if (parent != null)
                parent.Children.Add(this);

            ComputeAbsoluteTransform();
            SkinTransform = Matrix.Invert(AbsoluteTransform);
        }

        /// <summary>
        /// Uses the parent's AbsoluteTransform as it stands, so parents are computed before children.
        /// </summary>
        public void ComputeAbsoluteTransform()
        {
            Matrix transform = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation) *
                Matrix.CreateTranslation(Translation) * bindTransform;

            if (Parent != null)
                AbsoluteTransform = transform * Parent.AbsoluteTransform;
            else
                AbsoluteTransform = transform;
        }

        /// <summary>
        /// Sets the whole transform relative to the parent (as a clip's keyframe gives it), taking
        /// the bind transform out so the next ComputeAbsoluteTransform gives back exactly that.
        /// </summary>
        public void SetCompleteTransform(Matrix transform)
        {
            Matrix animated = transform * Matrix.Invert(bindTransform);
            animated.Decompose(out scale, out rotation, out Translation);
        }
    }
}
