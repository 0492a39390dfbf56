/*
 * Groups structures, keyed by a long, into one numbered flow network with shared aggregate flow
 * data.
 */
namespace Prilerel.Structures
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;
    using Prilerel;

    public class StructureFlowNetwork
    {
        public Dictionary<long, Structure> StructureMembers = new Dictionary<long, Structure>();
        public ushort FlowNetworkNumber;
        public StructFlowData AggregateData;
    }
}
