/*
 * Carries one air change: a grid position, an integer strength and which of three change kinds
 * applies.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Primitive
{
    public struct SetAirPropogationCommand
    {
        public Vector3i Position;
        public int Strength;
        public saType SAType;
        
        public enum saType
        {
            SET_VENT_STRENGTH,
            REM_VOX,
            SET_VOX
        }
    }
}
