/*
 * Holds the data for one animation state, with no logic or validation: its frame range, cut-over
 * frames for forward and reverse play, flags for looping and time-driven setting, and a position
 * rate multiplier. Each instance also holds a list of further instances, so states can be linked
 * into a graph of possible transitions. All values are public and mutable.
 */
using System.Collections.Generic;

namespace Prilerel.Primitive.Models
{
    public class AnimationStateTransition
    {
        public AnimationStateTransition()
        {
            // The list exists from construction, so callers can add transitions without a null
            // check, though the setter can still replace it with null.
            TransitionStates = new List<AnimationStateTransition>();
        }

        private AnimationStateInterpreter.AnimationState _thisState;
        public AnimationStateInterpreter.AnimationState ThisState
        {
            get { return _thisState; }
            set { _thisState = value; }
        }

        /// <summary>
        /// The list holds other transition objects, so one state can lead to several next states.
        /// </summary>
        private List<AnimationStateTransition> _transitionStates;
        public List<AnimationStateTransition> TransitionStates
        {
            get { return _transitionStates; }
            set { _transitionStates = value; }
        }

        private int _startFrame;
        public int StartFrame
        {
            get { return _startFrame; }
            set { _startFrame = value; }
        }
        
        private int _endFrame;
        public int EndFrame
        {
            get { return _endFrame; }
            set { _endFrame = value; }
        }

        private int _cutOverFrameForward;
        public int CutOverFrameForward
        {
            get { return _cutOverFrameForward; }
            set { _cutOverFrameForward = value; }
        }
     
        private int _cutOverFrameReverse;
        public int CutOverFrameReverse
        {
            get { return _cutOverFrameReverse; }
            set { _cutOverFrameReverse = value; }
        }

        private bool _loop;
        public bool Loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        private bool _setByTime;
        public bool SetByTime
        {
            get { return _setByTime; }
            set { _setByTime = value; }
        }

        /// <summary>
        /// No constructor sets this, so it is 0 unless a caller assigns it.
        /// </summary>
        private float _positionRateMultiplier;
        public float PositionRateMultiplier
        {
            get { return _positionRateMultiplier; }
            set { _positionRateMultiplier = value; }
        }
    }
}
