/*
 * Value snapshot of one structure's place in a flow system: an enabled flag, the system type,
 * kilowatt draw and output, and kilowatt-hour capacity, stored, requested and charged amounts. As
 * a struct it is copied on assignment, so editing a copy leaves the original unchanged.
 */
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.World;
using Prilerel.Primitive.Animated;
using Prilerel.GameObjects;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Structures
{
    public struct StructFlowData
    {
        public bool SystemEnabled;
        public Prilerel.World.FlowSystems.FlowSystem.FlowSystemType Type;
        public float SteadyStateDraw_kw;
        public float SteadyStateProduce_kw;
        public float StorageCapacity_kwH;
        public float StoredAmount_kwH;
        public float ChargeRequestAmount_kwH;
        public float ChargedAmount_kwH;
        public bool FlowSystemViableUpdate;
    }
}
