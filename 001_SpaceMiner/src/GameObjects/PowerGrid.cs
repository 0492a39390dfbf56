/*
 * Keeps the grid items (power supplies, relays, containment units) in one list and keeps each
 * relay's list of supplies in step with it. Add links a new relay to every supply in its range and
 * a new supply to each relay that reaches it, and Remove undoes those links. Each Update finds the
 * supplies the player reaches directly or through a relay, sums their power once each, and lets
 * the player consume it. The containment queries filter the list by the player's UniqueId, and one
 * of them also reaches through relays near the player.
 */
using System;
using System.Collections.Generic;
using Prilerel;
using System.Linq;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.GameObjects
{
    public class PowerGrid
    {
        readonly List<GridItem> items = new List<GridItem>();
         /// <summary>
         /// Keyed by NetworkId, so a supply reached both directly and through one or more relays
         /// adds its power only once per update.
         /// </summary>
         Dictionary<int, GridItem> connectedGrid = new Dictionary<int, GridItem>(100);
         /// <summary>
         /// Scratch list refilled by GetRelaysInRange and read by ContainmentInRange.
         /// </summary>
         List<Relay> relaysInRange = new List<Relay>(40);

        /// <summary>
        /// The top byte of NetworkId is the host and the low 24 bits are a counter. Items from
        /// other nonzero hosts are renumbered 1, 2, 3… in list order and keep their host. For
        /// example, host 3 items with counters 7 and 9 become (3&lt;&lt;24)+1 and (3&lt;&lt;24)+2.
        /// Items of hostId or host 0 get fresh IDs from WorldItems.
        /// </summary>
        public void ResetItemIDs_Host(int hostId)
        {
            var allHosts = new List<int>();

            for (int i = 0; i < items.Count; i++)
            {
                int curHost = items[i].NetworkId >> 24;
                if (curHost != 0 && curHost != hostId && !allHosts.Contains(curHost))
                {
                    allHosts.Add(curHost);
                }
            }

            for (int i = 0; i < allHosts.Count; i++)
            {
                int id = 1;
                for (int j = 0; j < items.Count; j++)
                {
                    int curHost = items[j].NetworkId >> 24;
                    if (curHost == allHosts[i])
                    {
                        items[j].NetworkId = (curHost << 24) + id;

                        id++;
                    }
                }
            }

            for (int i = 0; i < items.Count; i++)
            {
                int curHost = items[i].NetworkId >> 24;
                if (curHost == hostId || curHost == 0)
                {
                    items[i].NetworkId = WorldItems.GetItemNetworkID();
                }
                
            }

        }

        public void Add(BaseItem item)
        {
            GridItem gridItem = item as GridItem;
            if (gridItem == null)
                return;

            // Adding the same item twice is ignored, so relays never get a duplicate link from it.
            if (items.Contains(gridItem))
                return;

            items.Add(gridItem);

            Relay r = item as Relay;
            if (r != null)
            {
                // Method group: links every supply that lies within the new relay's range.
                foreach (var ps in PowerSupplies.Where(gridItem.InRange))
                    r.Add(ps);
            }

            if (gridItem.GridType == GridType.Supply)
            {
                foreach (var relay in Relays.Where(relay => relay.InRange(gridItem)))
                    relay.Add(gridItem);
            }
        }

        public void Remove(BaseItem item)
        {
            GridItem gridItem = item as GridItem;
            if (gridItem == null)
                return;

            // Items not in the grid are ignored, which leaves relay links untouched.
            if (!items.Remove(gridItem))
                return;

            
            Relay r = item as Relay;
            if (r != null)
            {
                // A removed relay drops its own supply links. Any other item is unlinked from
                // every relay.
                r.Clear();
            }
            else
            {
                foreach (var relay in Relays)
                    relay.Remove(gridItem);
            }
        }

        public IEnumerable<GridItem> PowerSupplies
        {
            get { return items.Where(gridItem => gridItem.GridType == GridType.Supply); }
        }

        public IEnumerable<Relay> Relays
        {
            get { return items.OfType<Relay>(); }
        }

        public float Update(GameWorld world, GameTime gameTime)
        {
            Player p = Player.PlayerOne;
            var playerPos = p.Position.ToVector2();

            connectedGrid.Clear();

            // Only the milliseconds part of the frame's elapsed time is passed to GeneratePower.
            int elapsed = gameTime.ElapsedGameTime.Milliseconds;

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];

                if (item.GridType == GridType.Supply)
                {
                    item.ConnectedToPlayer = item.InRange(playerPos);
                    if (item.ConnectedToPlayer)
                        connectedGrid[item.NetworkId] = item;
                }

                if (item.GridType == GridType.Relay)
                {
                    Relay r = item as Relay;

                    r.ConnectedToPlayer = r.InRange(playerPos);
                    if (r.ConnectedToPlayer)
                    {
                        // Every supply linked to a reachable relay counts, even when that supply
                        // is outside the player's own range.
                        for (int c = r.PowerSupplies.Count, k = 0; k < c;k++ )
                            connectedGrid[r.PowerSupplies[k].NetworkId] = r.PowerSupplies[k];
                    }
                }
            }

            float buildPower = 0;
            foreach (var item in connectedGrid.Values)
                buildPower += item.GeneratePower(elapsed);

            // Consume takes the total by ref, so the returned value is whatever the player leaves
            // unused.
            p.Consume(ref buildPower);

            return buildPower;
        }

        public IEnumerable<GridItem> Items
        {
            get { return items; }
        }


        /// <summary>
        /// The player argument is unused here. Only the position decides range.
        /// </summary>
        private void GetRelaysInRange(Player player, Vector2 playerPos)
        {
            relaysInRange.Clear();

            for (int i = 0; i < items.Count; i++)
            {
                Relay r = items[i] as Relay;

                if (r != null && r.InRange(playerPos))
                    relaysInRange.Add(r);
            }
        }



        /// <summary>
        /// Appends to the caller's list without clearing it. Only containment units with the
        /// player's UniqueId are considered.
        /// </summary>
        public void ContainmentInRange(Player player, List<Containment> containmentList)
        {
            Vector2 pos = player.Position.ToVector2();

            GetRelaysInRange(player, pos);

            for (int i = 0; i < items.Count; i++ )
            {
                var c = items[i] as Containment;

                if (c != null && c.UniqueId == player.UniqueId)
                {
                    if (c.InRange(pos))
                        containmentList.Add(c);
                    else
                    {
                        //reach through relays in range of the player
                        for (int k = 0; k < relaysInRange.Count; k++)
                            if (relaysInRange[k].InRange(c) && !containmentList.Contains(c))
                                containmentList.Add(c);
                    }


                }

            }

           
        }

        //get all containment units for player
        public IEnumerable<Containment> GetContainmentUnits(Player player)
        {
            List<Containment> containment = new List<GameObjects.Items.Containment>(10);

            // A null player yields an empty list, not null.
            if (player == null)
                return containment;

            for (int i = 0; i < items.Count; i++)
            {
                try
                {
                    Containment c = items[i] as Containment;
                    if (c != null)
                    {
                        if (c.UniqueId == player.UniqueId)
                        {
                            containment.Add(c);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one item is logged and the scan goes on with the next item.
                    Logger.Log(ex);
                }
            }

            return containment;
        }
    }
}
