using System;
using Prilerel.GameObjects.Organics.Attributes;
using Prilerel.GameObjects.Organics.Attributes.Aspects;
using Prilerel.GameObjects.Organics.Attributes.Traits;
using ZalbeTo;

namespace Prilerel.GameObjects.Organics.Attributes.LifeStages
{
    public class CoralTreeLifeStage : LifeStage
    {
        public CoralTreeLifeStage() : base()
        {
            // This virtual call dispatches to the override below, so the default aspect passes the
            // pattern-growth check.
            addGrowthAspect(new GrowthAspect(
                new PatternGrowth(
                    GrowthTransitions.GT_Sequential,
                    3
                    ),
                new PatternGrowth(
                    GrowthTransitions.GT_Sequential,
                    3
                    )));
        }

        /**
         * Overridden method to add a growth aspect to this life stage. Since it is required to have a pattern growth,
         * this method overrides the parent add function
         */ 

        public override Boolean addGrowthAspect(GrowthAspect aspect)
        {
            // Returning false before the base call keeps a non-pattern aspect from occupying the
            // single growth slot.
            if (!(aspect.PhenoType is PatternGrowth))
            {
                return false;// requires pattern growth
            }
            return base.addGrowthAspect(aspect);
        }
    }
}
