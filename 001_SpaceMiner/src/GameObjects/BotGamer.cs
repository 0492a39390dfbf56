/*
 * Represents a bot as a network gamer tied to a human owner. IsHost and UniqueID are read from the
 * owner on every access. Gamertag and DisplayName both return one name, built once in the
 * constructor, and Tag is always null.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using System.Security.Cryptography;
using Microsoft.Xna.Framework.Storage;
using Prilerel.Network;
using Prilerel;

namespace SpaceMiner.GameObjects
{
    public class BotGamer : PrilerelNetworkGamer
    {
        private string _name = string.Empty;
        private PrilerelNetworkGamer _owner;
        public override bool IsHost
        {
            get { return this._owner.IsHost; }
        }

        public override string Gamertag { get { return this._name; } }
        public override string DisplayName { get { return this._name; } }
        public override object Tag { get { return null; } }
        
        public override int UniqueID
        {
            // The bot reports its owner's UniqueID, so the ID alone cannot tell a bot from its
            // owner; IsBot does that.
            get { return this._owner.UniqueID; }
        }

        public override bool IsBot
        {
            get { return true; }
        }

        /// <summary>
        /// The owner must be non-null, since its Gamertag is read here.
        /// </summary>
        public BotGamer(PrilerelNetworkGamer owner)
        {
            _owner = owner;
            // An owner tagged Miner1 yields "Bot:Miner1"; later changes to the owner's gamertag
            // are not picked up.
            _name = String.Format("Bot:{0}", owner.Gamertag);
        }
    }
}
