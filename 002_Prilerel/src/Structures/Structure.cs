/*
 * Models a placed structure anchored at one voxel, with two flow-system slots holding steady draw,
 * production, storage and charge figures. During a flow pass, ProcessFlow is called on each
 * structure with running amounts passed by reference. Each structure pays its maintenance draw,
 * gives or takes stored energy and fills its charge request, then hands back the leftover for the
 * next structure. Update then turns the per-system flags set there into IsViable, calls
 * UpdateViableState on a change, and runs any activation queued by Activate. The static voxel
 * codex must be loaded before a structure is constructed.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using Prilerel.World.FlowSystems;
using ZalbeTo;

namespace Prilerel.Structures
{
    public class Structure
    {
        /// <summary>
        /// One slot per flow system, indexed by casting FlowSystemType to int; a type outside 0..1
        /// indexes past the end.
        /// </summary>
        public StructFlowData[] FlowSystemData;

        /// <summary>
        /// Unit offsets to the six face neighbours of a voxel.
        /// </summary>
        protected static Vector3i[] _offsets = new Vector3i[]{ new Vector3i(Vector3.Up),  new Vector3i(Vector3.Left),  new Vector3i(Vector3.Right),  
                                                             new Vector3i(Vector3.Forward),  new Vector3i(Vector3.Backward),  new Vector3i(Vector3.Down)
                                                                                                            };

        public long LocationHash { get; private set; }

        public Vector3i DefinitionPiecePos { get; protected set; }
        public VoxelType DefinitionPieceType { get; protected set; }

        public bool isMined { get; protected set; }
        public bool IsViable { get; protected set; }

        protected bool TriggerActivate { get; set; }

        public Structure(VoxelType definitionType, Vector3i definitionPos)
        {
            DefinitionPieceType = definitionType;
            DefinitionPiecePos = definitionPos;

            //set the hash we'll use to link neighbouring structures e.g. duct joints
            LocationHash = VoxelLock.GetLockKey(definitionPos);

            //create the storage for the all flow 
            FlowSystemData = new StructFlowData[2];
            // Only duct-system voxel types get an enabled air slot.
            if (TerrainSystem.VET_TerrainSystem._voxelCodex.IsDuctSystem[(int)(byte)definitionType])
            {
                // The sign of AirCost decides the role: 5 gives draw 5 and produce 0, while -3
                // gives draw 0 and produce 3.
                int netAirFlow = TerrainSystem.VET_TerrainSystem._voxelCodex.AirCost[(int)(byte)definitionType];
                FlowSystemData[(int)FlowSystem.FlowSystemType.AIR].Type = FlowSystem.FlowSystemType.AIR;
                FlowSystemData[(int)FlowSystem.FlowSystemType.AIR].SystemEnabled = true;
                FlowSystemData[(int)FlowSystem.FlowSystemType.AIR].SteadyStateDraw_kw = Math.Max(0, netAirFlow);
                FlowSystemData[(int)FlowSystem.FlowSystemType.AIR].SteadyStateProduce_kw = Math.Max(0, -netAirFlow);
            }
        }

        public virtual void Update(float dt)
        {
            // Previous viability, kept so a change can be detected.
            bool viableChange = IsViable;
            bool IsViable2 = true;
            for (int i = 0; i < FlowSystemData.Length; ++i)
            {
                // Only enabled systems count, so a structure with none enabled is viable.
                if (FlowSystemData[i].SystemEnabled && 
                    FlowSystemData[i].FlowSystemViableUpdate == false)
                {
                    IsViable2 = false; //any failed flow cause IsViable to be false and operations to cease
                }
            }
            this.IsViable = IsViable2;

            // UpdateViableState runs only on a transition, not every frame.
            if(viableChange != IsViable)
            {
                UpdateViableState();
            }

            // The base Activate_IMP clears the flag, so a queued activation runs once; an override
            // that neither clears it nor calls base runs on every Update.
            if (TriggerActivate)
                Activate_IMP();
        }

        /// <summary>
        /// Resets the viability to false;
        /// </summary>
        public void ResetViability()
        {
            IsViable = false;
        }

        public StructFlowData AggregateFlowStats(StructFlowData flowData)
        {
            // Adds this structure's figures for flowData.Type to the running total and returns it,
            // so the caller chains the returned value across structures.
            int flowInd = (int)flowData.Type;
            flowData.ChargedAmount_kwH += FlowSystemData[flowInd].ChargedAmount_kwH;
            flowData.ChargeRequestAmount_kwH += FlowSystemData[flowInd].ChargeRequestAmount_kwH;
            flowData.SteadyStateDraw_kw += FlowSystemData[flowInd].SteadyStateDraw_kw;
            flowData.SteadyStateProduce_kw += FlowSystemData[flowInd].SteadyStateProduce_kw;
            flowData.StorageCapacity_kwH += FlowSystemData[flowInd].StorageCapacity_kwH;
            flowData.StoredAmount_kwH += FlowSystemData[flowInd].StoredAmount_kwH;
            return flowData;
        }

        public void ProcessFlow(FlowSystem.FlowSystemType type, 
                                ref float availablePower_kw, 
                                ref float amountToDrawFromStorage_kwH, 
                                ref float amountToPushToStorage_kwH,
                                ref float amountToPushToCharge_kwH)
        {
            int flowInd = (int)type;

            //handle self maintaining power costs
            float maintDraw = FlowSystemData[flowInd].SteadyStateDraw_kw;
            // A zero draw leaves FlowSystemViableUpdate as it was. When power falls short nothing
            // is deducted, so the power stays for later structures, and this system counts as
            // failing at the next Update.
            if (maintDraw != 0)
            {
                if (availablePower_kw >= maintDraw)
                {
                    availablePower_kw -= maintDraw;
                    FlowSystemData[flowInd].FlowSystemViableUpdate = true;
                }
                else
                {
                    FlowSystemData[flowInd].FlowSystemViableUpdate = false;
                }
            }

            //handle the high current bypass storage arrangements
            //draw 
            if (amountToDrawFromStorage_kwH > 0 && FlowSystemData[flowInd].StoredAmount_kwH > 0)
            {
                // Stored 3 with a request of 5 goes to -2, so the request becomes the 2 still owed
                // and storage is set to 0; stored 10 with a request of 5 leaves 5 and the request
                // drops to 0.
                FlowSystemData[flowInd].StoredAmount_kwH -= amountToDrawFromStorage_kwH;
                //if all the storage is consumed then take the remainder of the mutable amt
                //which gets picked up by the flow node and used for the round robin distribution 
                if (FlowSystemData[flowInd].StoredAmount_kwH < 0)
                {
                    amountToDrawFromStorage_kwH = -FlowSystemData[flowInd].StoredAmount_kwH;
                    FlowSystemData[flowInd].StoredAmount_kwH = 0;
                }
                else
                    amountToDrawFromStorage_kwH = 0;
            }
            //push
            if (amountToPushToStorage_kwH > 0 && FlowSystemData[flowInd].StoredAmount_kwH < FlowSystemData[flowInd].StorageCapacity_kwH)
            {
                // Capacity 10, stored 8 and a push of 5 overfill to 13, so 3 is handed back and
                // the stored amount is capped at 10.
                FlowSystemData[flowInd].StoredAmount_kwH += amountToPushToStorage_kwH;
                //if the storage is full then take the remainder of the mutable amt
                //which gets picked up by the flow node and used for the round robin distribution 
                if (FlowSystemData[flowInd].StoredAmount_kwH > FlowSystemData[flowInd].StorageCapacity_kwH)
                {
                    amountToPushToStorage_kwH = FlowSystemData[flowInd].StoredAmount_kwH - FlowSystemData[flowInd].StorageCapacity_kwH;
                    FlowSystemData[flowInd].StoredAmount_kwH = FlowSystemData[flowInd].StorageCapacity_kwH;
                }
                else
                    amountToPushToStorage_kwH = 0;
            }

            //handle the charging requests
            if (amountToPushToCharge_kwH > 0 && FlowSystemData[flowInd].ChargedAmount_kwH < FlowSystemData[flowInd].ChargeRequestAmount_kwH)
            {
                // Charging fills toward the request in the same way: request 10, charged 7 and an
                // offer of 5 give 12, so 3 is returned and the charge stops at 10.
                FlowSystemData[flowInd].ChargedAmount_kwH += amountToPushToCharge_kwH;
                if (FlowSystemData[flowInd].ChargedAmount_kwH > FlowSystemData[flowInd].ChargeRequestAmount_kwH)
                {
                    amountToPushToCharge_kwH = FlowSystemData[flowInd].ChargedAmount_kwH - FlowSystemData[flowInd].ChargeRequestAmount_kwH;
                    FlowSystemData[flowInd].ChargedAmount_kwH = FlowSystemData[flowInd].ChargeRequestAmount_kwH;
                }
                else
                    amountToPushToCharge_kwH = 0;
            }
        }

        public virtual void Activate()
        {
            TriggerActivate = true;
        }

        protected virtual void Activate_IMP()
        {
            TriggerActivate = false;
        }

        public virtual void Destroy_IMP()
        {
            // Marks the structure mined and lets the subclass react through the same hook used for
            // viability changes.
            isMined = true;
            UpdateViableState();
        }

        protected virtual void UpdateViableState()
        {
        }

        public void RequestCharge(FlowSystem.FlowSystemType flowType, int amount)
        {
            // Sets only the target; ChargedAmount is not reset here, so GatherCharge compares the
            // existing charge with the new target.
            FlowSystemData[(int)flowType].ChargeRequestAmount_kwH = amount;
        }

        public bool GatherCharge(FlowSystem.FlowSystemType flowType)
        {
            // Uses exact equality, which holds once ProcessFlow caps the charge at the request,
            // and also when both are 0. On success both are cleared for the next request.
            if (FlowSystemData[(int)flowType].ChargeRequestAmount_kwH == FlowSystemData[(int)flowType].ChargedAmount_kwH)
            {
                FlowSystemData[(int)flowType].ChargedAmount_kwH = 0;
                FlowSystemData[(int)flowType].ChargeRequestAmount_kwH = 0;
                return true;
            }
            return false;
        }

        public bool IsCharged(FlowSystem.FlowSystemType flowType, ref float chargeAmount)
        {
            // Reports progress through chargeAmount even before the charge is complete.
            chargeAmount = FlowSystemData[(int)flowType].ChargedAmount_kwH;
            return FlowSystemData[(int)flowType].ChargeRequestAmount_kwH == FlowSystemData[(int)flowType].ChargedAmount_kwH;
        }
    }
}
