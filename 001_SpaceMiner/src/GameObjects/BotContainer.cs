/*
 * Keeps a list of bots in step with the world avatar list and routes network updates to the bot
 * whose gamer matches the sender. Position and rotation messages create a NetworkBot for an
 * unknown owner, so either message can arrive first. Storage requests for an unknown owner are
 * ignored.
 */
namespace SpaceMiner.GameObjects
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Prilerel.GameObjects;
    using Prilerel.Network;
    using Prilerel.Primitive;

    public class BotContainer
    {
        private readonly List<Bot> bots = new List<Bot>();

        public int BotCount
        {
            get { return bots.Count; }
        }

        public Bot GetBot(int botIndex)
        {
            return bots[botIndex];
        }

        /// <summary>
        /// Linear search by the gamer's UniqueID. It returns null when no bot matches, and the
        /// callers below check for that.
        /// </summary>
        public Bot FindBot(PrilerelNetworkGamer owner)
        {
            foreach (var bot in bots)
                if (bot.Gamer.UniqueID == owner.UniqueID)
                    return bot;

            return null;
        }

        /// <summary>
        /// Each add or remove here is mirrored in WorldAvatarList, which keeps the two collections
        /// in step.
        /// </summary>
        public void AddBot(Bot bot)
        {
            this.bots.Add(bot);
            WorldAvatarList.WorldAvatars.AddWorldAvatar(bot);
        }

        public void RemoveBot(Bot bot)
        {
            this.bots.Remove(bot);
            WorldAvatarList.WorldAvatars.RemoveWorldAvatar(bot);
        }

        public void InitNetworkGameAsHost(Player player)
        {
            foreach (var bot in bots)
                bot.UniqueId = Bot.BOT_ID;
        }

        /// <summary>
        /// Only cues that exist and are still playing are stopped, and they stop immediately rather
        /// than fading out.
        /// </summary>
        public void StopSound()
        {
            foreach (var bot in bots)
                if (bot.soundCue != null && bot.soundCue.IsPlaying)
                    bot.soundCue.Stop(AudioStopOptions.Immediate);
        }

        public void AddToStorageOrDrop(BaseItem bi, PrilerelNetworkGamer botGamer)
        {
            var bot = this.FindBot(botGamer);
            if (bot == null)
                return;

            bot.AddToStorageOrDrop(bi);
        }

        public void BotRotation_FromNetwork(float rotation, PrilerelNetworkGamer botOwner)
        {
            var bot = this.FindBot(botOwner);
            if (bot == null)
            {
                bot = new NetworkBot(botOwner);
                this.AddBot(bot);
            }

            bot.rotation = rotation;
        }

        public void BotPosition_FromNetwork(Vector3 position, PrilerelNetworkGamer botOwner)
        {
            var bot = this.FindBot(botOwner);
            if (bot == null)
            {
                bot = new NetworkBot(botOwner);
                this.AddBot(bot);
            }

            bot.Position = position;
        }
    }
}
