/*
 * Bit flags, one bit per effect input; All = -1 sets every bit.
 */
using System;

namespace Prilerel
{
    [Flags]
    public enum EffectDirtyFlags
    {
        WorldViewProj = 1,
        World = 2,
        EyePosition = 4,
        Sun = 8,
        HeadLight = 16,
        All = -1
    }

}
