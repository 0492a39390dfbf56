using System.Collections.Generic;
using Prilerel.Primitive;
using Prilerel.Structures;
using Prilerel.TerrainSystem;

namespace Prilerel.World.FlowSystems
{
    /// <summary>
    /// A network of system voxels (air ducts, power lines) that joins the structures placed on it.
    /// Voxels touching face to face form one network; each Update the structures of a network
    /// share what its producers make, and a structure that is on no network is not viable.
    /// </summary>
    public class FlowSystem
    {
        /// <summary>
        /// Also the index into Structure.FlowSystemData.
        /// </summary>
        public enum FlowSystemType
        {
            AIR = 0,
            POWER = 1
        }

        /// <summary>
        /// System voxels by VoxelLock key, with their voxel type.
        /// </summary>
        protected Dictionary<long, int> _systemVoxels = new Dictionary<long, int>();

        protected FlowSystemType _type;
        protected StructureSystem _structures;

        protected Dictionary<long, StructureFlowNetwork> _networkByVoxel = new Dictionary<long, StructureFlowNetwork>();
        protected List<StructureFlowNetwork> _networks = new List<StructureFlowNetwork>();

        private static readonly Vector3i[] _neighbours = new Vector3i[] {
            new Vector3i(1, 0, 0), new Vector3i(-1, 0, 0), new Vector3i(0, 1, 0),
            new Vector3i(0, -1, 0), new Vector3i(0, 0, 1), new Vector3i(0, 0, -1) };

        public FlowSystem(FlowSystemType type, StructureSystem structs)
        {
            _type = type;
            _structures = structs;
        }

        public virtual void InitializeSystem()
        {
            ConstructInitialNetwork();
        }

        /// <summary>
        /// Splits the system voxels into networks by flood fill and numbers them from 1.
        /// </summary>
        protected void ConstructInitialNetwork()
        {
            _networkByVoxel.Clear();
            _networks.Clear();

            Stack<long> open = new Stack<long>();
            foreach (long start in _systemVoxels.Keys)
            {
                if (_networkByVoxel.ContainsKey(start))
                    continue;

                StructureFlowNetwork network = new StructureFlowNetwork();
                network.FlowNetworkNumber = (ushort)(_networks.Count + 1);
                network.AggregateData.Type = _type;
                _networks.Add(network);

                _networkByVoxel[start] = network;
                open.Push(start);
                while (open.Count > 0)
                {
                    long key = open.Pop();
                    Structure structure = _structures.FindStructure(key);
                    if (structure != null)
                        network.StructureMembers[key] = structure;

                    Vector3i position = VoxelLock.UnpackLockKey(key);
                    for (int i = 0; i < _neighbours.Length; i++)
                    {
                        long next = VoxelLock.GetLockKey(position + _neighbours[i]);
                        if (_systemVoxels.ContainsKey(next) && !_networkByVoxel.ContainsKey(next))
                        {
                            _networkByVoxel[next] = network;
                            open.Push(next);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A placed system voxel joins the system and any other type at its place leaves it; the
        /// networks are then rebuilt.
        /// </summary>
        public void ProcessChange(ChangeQueueEntry change)
        {
            long key = VoxelLock.GetLockKey(change.position);
            bool isSystemVoxel = IsSystemVoxel(change.type);

            if (isSystemVoxel)
                _systemVoxels[key] = change.type;
            else if (!_systemVoxels.Remove(key))
                return;

            ConstructInitialNetwork();
        }

        protected virtual bool IsSystemVoxel(byte type)
        {
            if (_type == FlowSystemType.AIR)
                return VET_TerrainSystem._voxelCodex.IsDuctSystem[type];
            return false;
        }

        /// <summary>
        /// Each network's members are first marked viable, then its producers' output is handed to
        /// the members in turn; a member whose draw cannot be met is marked not viable. Structures
        /// on no network are not viable.
        /// </summary>
        public void Update(float dt)
        {
            int flowInd = (int)_type;

            foreach (Structure structure in _structures._structureTable.Values)
            {
                if (structure.FlowSystemData[flowInd].SystemEnabled && !_networkByVoxel.ContainsKey(structure.LocationHash))
                    structure.FlowSystemData[flowInd].FlowSystemViableUpdate = false;
            }

            for (int n = 0; n < _networks.Count; n++)
            {
                StructureFlowNetwork network = _networks[n];

                StructFlowData total = new StructFlowData();
                total.Type = _type;
                foreach (Structure structure in network.StructureMembers.Values)
                    total = structure.AggregateFlowStats(total);
                total.SystemEnabled = true;
                total.FlowSystemViableUpdate = total.SteadyStateProduce_kw >= total.SteadyStateDraw_kw;
                network.AggregateData = total;

                float availablePower_kw = total.SteadyStateProduce_kw;
                float hours = dt / 3600f;
                float amountToDrawFromStorage_kwH = System.Math.Max(0f, total.SteadyStateDraw_kw - total.SteadyStateProduce_kw) * hours;
                float amountToPushToStorage_kwH = System.Math.Max(0f, total.SteadyStateProduce_kw - total.SteadyStateDraw_kw) * hours;
                float amountToPushToCharge_kwH = amountToPushToStorage_kwH;

                foreach (Structure structure in network.StructureMembers.Values)
                {
                    structure.FlowSystemData[flowInd].FlowSystemViableUpdate = true;
                    structure.ProcessFlow(_type, ref availablePower_kw, ref amountToDrawFromStorage_kwH, ref amountToPushToStorage_kwH, ref amountToPushToCharge_kwH);
                }
            }
        }

        /// <summary>
        /// Returns the type of the system voxel at position, with its network's number and totals,
        /// or 0 (and the ref values untouched) when no system voxel is there.
        /// </summary>
        public byte GetIdAndFlowStats(Vector3i position, ref int flowSystemID, ref StructFlowData flowStats)
        {
            long key = VoxelLock.GetLockKey(position);
            int type;
            StructureFlowNetwork network;
            if (!_systemVoxels.TryGetValue(key, out type) || !_networkByVoxel.TryGetValue(key, out network))
                return 0;

            flowSystemID = network.FlowNetworkNumber;
            flowStats = network.AggregateData;
            return (byte)type;
        }
    }
}
