/*
 * Defines the hotbar bot item, which cannot be dropped and tracks whether its bot is out in the
 * world. Setting Deployed creates a fresh DeployId and clearing it drops the id, so each id names
 * a single deployment. A right click on an undeployed item plays a beep and opens the bot screen
 * for it. On a deployed item, it asks for confirmation and then marks every world bot whose BotId
 * matches DeployId for removal. Deployed and DeployId are stored as XML attributes and restored on
 * load.
 */
namespace SpaceMiner.GameObjects.Items
{
    using System;
    using System.Xml.Linq;

    using Microsoft.Xna.Framework;
    using Prilerel;
    using Prilerel.Primitive;
    using Prilerel.Screens.Menu;
    using Prilerel.Audio;                            

    using SpaceMiner.Networking;
    using SpaceMiner.Networking.NetMessages;
    using SpaceMiner.Networking.NetMessages.WorldChange;

    public class BotItem : BaseItem
    {
        private bool _deployed;

        public BotItem()
        {
            Name = "Bot";
            Droppable = false;
            HotbarItem = true;
        }

        /// <summary>
        /// Set only through the Deployed setter or Deserialize; it is null whenever the bot is not
        /// deployed.
        /// </summary>
        public Guid? DeployId { get; private set; }

        public bool Deployed
        {
            get
            {
                return _deployed;
            }

            // Each assignment of true replaces the id with a new one, even if the item was already
            // deployed.
            set
            {
                _deployed = value;

                if (value)
                    DeployId = Guid.NewGuid();
                else
                    DeployId = null;
            }
        }

        public override string DrawName
        {
            get
            {
                if (Deployed)
                    return "Bot-Deployed";

                return base.DrawName;
            }
        }

        /// <summary>
        /// Only a right-click press on its first frame is handled and returns true; every other
        /// input returns false and leaves the item in place.
        /// </summary>
        public override bool Activate(Player player, GameTime gameTime, float deltaTime, bool isPrimary, PressState pressState, out bool remove)
        {
            remove = false;

            // Right click
            if (!isPrimary && pressState == PressState.JustPressed)
            {
                if (Deployed)
                {
                    var mb = MessageBox.Create("RECALL", "Are you sure you want to call the bot back?", MessageType.YesNo);
                    mb.DefaultSelection = "No";

                    mb.Selected += (o, e) =>
                    {
                        if (!(o is MbMessage))
                            return;

                        var m = o as MbMessage;
                        if (m.IsYes)
                        {
                            // Matching bots are flagged through their remove field rather than
                            // taken out here, so the loop index and BotCount are not disturbed
                            // while iterating.
                            for (var i = 0; i < GameWorld.GAMEWORLD._bots.BotCount; i++)
                            {
                                var bot = GameWorld.GAMEWORLD._bots.GetBot(i);
                                if (bot.BotId == DeployId)
                                {
                                    bot.remove = true;
                                    Deployed = false;
                                }
                            }

                            // Clears the flag even when no bot carried the id, so the item can be
                            // deployed again.
                            if (Deployed)
                                Deployed = false;
                        }

                        m.Close();
                    };

                    GameWorld.AddScreen(mb);
                }
                else
                {
                    AudioManager.PlaySound(SoundType.BotBeep);
                    GameWorld.AddScreen(new Screens.BotScreen(this));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The copy starts undeployed with no DeployId.
        /// </summary>
        protected override BaseItem Clone()
        {
            return new BotItem();
        }

        public override string GetInformation(bool withName)
        {
            return string.Format("{0}\nOrigin: Unknown", base.GetInformation(withName));
        }

        public override XElement Serialize(string elementName)
        {
            var element = base.Serialize(elementName);

            element.Add(new XAttribute("Deployed", Deployed));

            if (DeployId.HasValue)
                element.Add(new XAttribute("DeployId", DeployId.ToString()));

            return element;
        }

        public override void Deserialize(XElement element)
        {
            // Deployed must be set first: its setter generates a new id, which the stored DeployId
            // then overwrites. Reversing the order would replace the saved id with a random one.
            Deployed = element.GetBoolAttribute("Deployed", false);

            var id = element.GetAttribute("DeployId", null);
            if (id != null)
                DeployId = new Guid(id);

            base.Deserialize(element);
        }
    }
}
