/*
 * Decides whether two items may merge into one stack, then hands the merge to BaseItem.Join. A
 * null item counts as not stackable, so a null argument gives a null result and no merge.
 */
using System.Linq;
using Prilerel.Primitive;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;
using Microsoft.Xna.Framework.Input;
using Prilerel.Audio;
using ZalbeTo;
using Prilerel;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel.IO;
using SpaceMiner.IO;

namespace SpaceMiner.GameObjects
{
    public static class BaseItemExtension
    {
        public static bool IsStackable(this BaseItem item)
        {
            return item == null ? false : item.CanStack;
        }

    }

    public static class StackHelper
    {
        public static BaseItem HandleJoin(BaseItem current, BaseItem join)
        {
            // Returns null if either item is null or not stackable, if the names differ, or if
            // either stack is already at its MaxAmount. Only when all checks pass is Join called,
            // and its result is passed back unchanged.
            if (current.IsStackable() && join.IsStackable() && current.Name == join.Name)
            {
                if (current.Amount != current.MaxAmount
                    && join.Amount != join.MaxAmount)
                {
                    return current.Join(join);
                }
                return null;
            }
            return null;
        }
    }
}
