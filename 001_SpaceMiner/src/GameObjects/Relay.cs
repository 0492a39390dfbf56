/*
 * Power-grid relay that records the supply and load grid items attached to it. It is active
 * whenever at least one supply is attached. Its power level is the sum of its supplies' levels,
 * and setting ConnectedToPlayer passes the flag on to those supplies. The map color is derived
 * from both of these values.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.IO;
using Prilerel.Primitive;
using ZalbeTo;

namespace SpaceMiner.GameObjects
{
    public class Relay : GridItem
    {

        readonly List<GridItem> connectedSupplies = new List<GridItem>();
        readonly List<GridItem> connectedLoads = new List<GridItem>();
        /// <summary>
        /// The model is drawn with culling off, then the shared default-constructed state is
        /// installed again.
        /// </summary>
        static readonly RasterizerState _modelBlendRaster = new RasterizerState { CullMode = CullMode.None };
        static readonly RasterizerState _oldRaster = new RasterizerState();
        
        public Relay(string name, int radius, int level) : base(name, (VoxelType)132, GridType.Relay, radius)
        {
            Level= level;
        }

        public override void Initialize()
        {            
            HotbarItem = true;
            Scale = 0.5f;
        }

        protected override BaseItem Clone()
        {
            return new Relay(Name, Radius, Level);
        }

        public override BaseModel Model { get { return BaseModel.GetModel("RELAY"); } }

        public override void Render(Camera camera, GameTime gameTime, float brightness)
        {
            GlobalHelpers.graphicsDevice.RasterizerState = _modelBlendRaster;
            base.Render(camera, gameTime, brightness);
            GlobalHelpers.graphicsDevice.RasterizerState = _oldRaster;
        }

        /// <summary>
        /// Items are sorted by GridType. An item of any other type is not stored but still triggers
        /// the Active recheck.
        /// </summary>
        public void Add(GridItem item)
        {            
            if (item.GridType == GridType.Supply)
                connectedSupplies.Add(item);
            if (item.GridType == GridType.Load)
                connectedLoads.Add(item);
            Active = connectedSupplies.Any();
        }

        public void Remove(GridItem item)
        {
            connectedSupplies.Remove(item);
            connectedLoads.Remove(item);
            Active = connectedSupplies.Any();
        }

        /// <summary>
        /// Exposes the live list, not a copy, so callers see later Add and Remove calls.
        /// </summary>
        public List<GridItem> PowerSupplies { get { return connectedSupplies; } }

        /// <summary>
        /// Unlike Remove, this clears both lists at once and forces Active off directly.
        /// </summary>
        public void Clear()
        {            
            connectedLoads.Clear();
            connectedSupplies.Clear();
            Active = false;
        }    

        public override float PowerLevel
        {
            get { return connectedSupplies.Sum(gridItem => gridItem.PowerLevel); }
        }

        public override bool ConnectedToPlayer
        {
            get { return base.ConnectedToPlayer; }
            // The flag is passed on to supplies only; loads keep their own value.
            internal set
            {
                base.ConnectedToPlayer = value;
                foreach (var gridItem in PowerSupplies)
                    gridItem.ConnectedToPlayer = value;
            }
        }

        public override Color MapColor
        {
            // Near-zero power shows gray before the connection check, so an unpowered relay is
            // never red. A powered relay that is not connected is red. Otherwise lime's alpha
            // grows with power clamped to 1, so 0.5 gives 100 + 77 = 177 and full power gives 255.
            get
            {
                var powerLevel = PowerLevel;                
                if (powerLevel < 0.001)
                    return Color.Gray;
                if (powerLevel > 1)
                    powerLevel = 1;
                if (!ConnectedToPlayer)
                    return Color.Red;
                var color = Color.Lime;
                color = new Color(color.R, Color.Lime.G, Color.Lime.B, (byte)(100 + (byte)(powerLevel * 155)));
                return color;                
            }
        }

        public override string GetInformation(bool withName)
        {
            return string.Format("{0}Range: {1} meters", base.GetInformation(withName), Radius);
        }

        #region Serialization

        public Relay(){}

        #endregion
    }
}
