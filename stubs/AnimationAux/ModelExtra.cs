// Stands in for ModelExtra of the AnimationAux skinned-animation helper (outside XNA code that no
// package serves): what a skinned model carries in its Tag.
using System.Collections.Generic;

namespace AnimationAux
{
    /// <summary>
    /// The skeleton (model bone indices in skin-matrix order) and the animation clips of a model.
    /// </summary>
    public class ModelExtra
    {
        public List<int> Skeleton = new List<int>();
        public List<AnimationClip> Clips = new List<AnimationClip>();
    }
}
