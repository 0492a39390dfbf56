/*
 * Stores at most one aspect per AspectIdx key in a dictionary. The add methods check the key
 * first, so a second aspect of the same kind is refused with false instead of reaching
 * Dictionary.Add with a duplicate key. Subclasses can override the virtual add methods to narrow
 * which aspects they accept.
 */
using System;
using System.Collections.Generic;
using Prilerel.GameObjects.Organics.Attributes.Aspects;

namespace Prilerel.GameObjects.Organics.Attributes
{
    public class LifeStage
    {
        public Dictionary<AspectIdx, Aspect> Aspects { get; protected set; }

        public LifeStage()
        {
            Aspects = new Dictionary<AspectIdx, Aspect>();
        }

        public Boolean canAddAspect(AspectIdx type)
        {
            return !Aspects.ContainsKey(type);
        }

        public Aspect findAspect(AspectIdx type)
        {
            // Returns null when no aspect of that kind is stored, so callers must check for null
            // before using the result.
            if (Aspects.ContainsKey(type))
            {
                return Aspects[type];
            }
            return null;
        }

        public virtual Boolean addGrowthAspect(GrowthAspect aspect)
        {
            if (canAddAspect(AspectIdx.GROWTH))
            {
                Aspects.Add(AspectIdx.GROWTH, aspect);
                return true;
            }
            return false;
        }

        public virtual Boolean addGenderAspect(GenderAspect aspect)
        {
            if (canAddAspect(AspectIdx.GENDER))
            {
                Aspects.Add(AspectIdx.GENDER, aspect);
                return true;
            }
            return false;
        }

        public static LifeStage combineLifeStages(LifeStage a, LifeStage b)
        {
            return a;
        }
    }
}
