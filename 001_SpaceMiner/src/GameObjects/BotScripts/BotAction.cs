/*
 * Plain data for one bot script step: an action with a direction and optional voxel. It can carry
 * a condition on a direction, which selects between nested true and false follow-up actions.
 */
namespace SpaceMiner.GameObjects.BotScripts
{
    public class BotAction
    {
        public enum BotActions
        {
            Move,
            Check,
            Dig,
            Build,
            TurnRight,
            TurnLeft
        }

        public enum BotDirections
        {
            Forward,
            Up,
            Down,
            Backward
        }

        public bool conditionalEmpty;
        public BotDirections conditionalDirection;
        public bool hasCondition;
        public BotActions action;
        public BotDirections actionDirection;
        public VoxelTypeItem actionVoxel;
        public BotAction conditionTrueAction;
        public BotAction conditionFalseAction;
    }
}
