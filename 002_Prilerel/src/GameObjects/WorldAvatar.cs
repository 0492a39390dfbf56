/*
 * Declares, through abstract members only, the contract every world avatar must meet: where it is,
 * which way it faces, looks and moves, whether it stands on ground, which network gamer owns it,
 * its bounds, how it takes damage, and its integer id and byte team id. It holds no state or logic
 * of its own, so each concrete avatar supplies all storage and behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.Network;

namespace Prilerel.GameObjects
{
    public abstract class WorldAvatar
    {
        #region Current World Data
        public abstract Vector3 Position { get; set; }

        public abstract Vector3 PersonalForward { get; set; }
        public abstract Vector3 PersonalDown { get; set; }
        public abstract Vector3 LookVector { get; set; }
        public abstract Vector3 Velocity { get; }
        #endregion

        #region Abstract Members
        public abstract bool IsOnGround();
        public abstract PrilerelNetworkGamer Gamer { get; set; }
        #endregion

        #region Abstract Properties
        public abstract bool CacheLocationInWorld { get;  }
        #endregion

        #region Abstract Debug Members
        public abstract string StringTag { get; }
        #endregion

        #region Network Properties

        public abstract BoundingBox AvatarBounds(bool tight);
        #endregion

        public abstract bool DoDamage(float amount);


        public abstract int UniqueId
        {
            get;
            set;
        }

        public abstract byte TeamId
        {
            get;
            set;
        }

    }

    
}
