/*
 * Defines an abstract equippable item that carries a gear slot type and a radiation resistance
 * that shrinks as the item takes damage. Subclasses register input bindings through
 * AddInteraction, and HandleInteraction scans them on each call and runs the first one whose
 * button or mapped key fires. Equipped state is not stored here; it is asked of the owning Player
 * by slot type. The base resistance and the slot type round-trip through XML attributes alongside
 * whatever the base item writes.
 */
using System.Collections.Generic;
using SpaceMiner.Screens.Hud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.GameObjects;
using System.Xml.Linq;

namespace SpaceMiner.GameObjects
{
    public abstract class Gear : BaseItem
    {
        /// <summary>
        /// Bindings in the order they were added. HandleInteraction checks them in this order, so
        /// an earlier entry wins when several match in the same frame.
        /// </summary>
        private readonly List<InteractiveInfo> mInteractions = new List<InteractiveInfo>();
        /// <summary>
        /// Undamaged base value. The public RadResistance property scales it by damage, and only
        /// this raw value is serialized.
        /// </summary>
        private float mRadResistance;

        private const string RadResistAttribute = "RadResist";
        private GearType mType;

        private const string GearTypeAttribute = "GearType";

        public Gear()
        {
        }

        public GearType Type
        {
            get
            {
                return mType;
            }
            private set
            {
                mType = value;
            }
        }
        /// <summary>
        /// Gear built through this overload starts with zero radiation resistance.
        /// </summary>
        protected Gear(string name, GearType gearType)
			: this(name,gearType,0f)
		{
		}

        protected Gear(string name, GearType gearType, float radResistance)
        {
            Name = name;
            HotbarItem = false;
            mRadResistance = radResistance;
            Type = gearType;
        }

        public bool IsEquipped()
        {
            // The item counts as equipped only when the owner, taken as a Player, reports this
            // exact instance in the slot for Type. With no owner the answer is false.
            return Owner == null ? false : ((Player)Owner).GetEquipedItem(Type) == this;
        }
        #region Overridable Methods

        public virtual void Equip(bool equip)
        {
            
        }

        

        public float RadResistance
        {
            get
            {
                // Damage works as a percentage that removes that share of the base value. Base 20
                // with Damage 25 gives 20 - 0.25 * 20 = 15, and Damage 100 gives 0.
                return mRadResistance - ((Damage / 100f) * mRadResistance);
            }
        }

        

        public virtual void Targeted(float delta)
        {
        }
        #region Polymorphic implementation

        #region Helpers

        protected void AddInteraction(Buttons button, GameActions keyAction, System.Action<PlayerIndex, GameTime> action)
        {
            AddInteraction(button, keyAction, action, false);
        }

        /// <summary>
        /// A press interaction fires on every call while its button or key is held. Any other
        /// interaction fires only on the frame the press begins.
        /// </summary>
        protected void AddInteraction(Buttons button, GameActions keyAction, System.Action<PlayerIndex, GameTime> action, bool pressInteraction)
        {
            mInteractions.Add(new InteractiveInfo
                                  {
                                      Button = button,
                                      KeyAction = keyAction,
                                      InteractiveAction = action,
                                      IsPressInteraction = pressInteraction
                                  });
        }

        public bool HasInteraction
        {
            get { return mInteractions.Count > 0; }
        }

        #endregion

        public virtual bool HandleInteraction(GameTime gameTime, InputState input, PlayerIndex playerIndex)
        {
            bool handled = false;

            // At most one action runs per call, because the loop breaks after the first binding
            // that fires. The result tells the caller whether any binding fired.
            foreach (var interactiveInfo in mInteractions)
            {
                Keys key = ActionMap.Map[interactiveInfo.KeyAction];
                if (interactiveInfo.IsPressInteraction)
                {
                    if (input.IsButtonDown(interactiveInfo.Button, playerIndex) || input.IsKeyDown(key, playerIndex))
                    {
                        interactiveInfo.InteractiveAction(playerIndex, gameTime);
                        handled = true;
                        break;
                    }
                }
                else if (input.IsNewButtonPress(interactiveInfo.Button, playerIndex) || input.IsNewKeyPress(ActionMap.Map[interactiveInfo.KeyAction], playerIndex))
                {
                    interactiveInfo.InteractiveAction(playerIndex, gameTime);
                    handled = true;
                    break;
                }
            }

            return handled;
        }

        public virtual void SelectInteraction()
        {
        }

        public virtual void ResetInteraction()
        {
        }

        protected string GetRadiation()
        {
            // Truncates to one decimal rather than rounding, so 15.47 becomes (int)154.7 = 154 and
            // is shown as 15.4.
            return string.Format("Radiation Resistance: {0}", (int)(RadResistance * 10f) / 10f);
        }
        #endregion Polymorphic implementation
        #endregion Overridable Methods
        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);

            // Writes the raw base value, not the damage-reduced property. The slot type is stored
            // as its integer value.
            element.Add(new XAttribute(RadResistAttribute, mRadResistance));
            element.Add(new XAttribute(GearTypeAttribute, (int)Type));
            return element;
        }

        public override void Deserialize(XElement element)
        {
            mRadResistance = XmlUtils.GetFloatAttribute(element, RadResistAttribute);
            // A missing GearType attribute falls back to 0 cast to GearType. This class reads its
            // own attributes before handing the element to the base item.
            Type = (GearType)XmlUtils.GetIntAttribute(element, GearTypeAttribute, 0);

            base.Deserialize(element);
        }

        
    }
}
