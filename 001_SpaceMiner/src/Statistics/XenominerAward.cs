/*
 * Gives awards a base class that binds Player.PlayerOne and its logger at construction, so that
 * player must exist before any award is built.
 */
using Microsoft.Xna.Framework;
using Prilerel.AwardSystem;
using SpaceMiner.GameObjects;

namespace SpaceMiner.Statistics
{
    public abstract class XenominerAward : Awards
    {
        protected Player _player { get; private set; }
        protected PlayerLogger Logger { get; private set; }

        protected XenominerAward()
        {
            _player = Player.PlayerOne;
            Logger = _player.Logger;
        }
    }
}
