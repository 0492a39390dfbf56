/*
 * Base class for armor gear. It scales incoming damage by a resistance factor before handing it to
 * Gear, reports its condition and stats as text, and saves that factor as an extra XML attribute
 * next to what Gear writes.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace SpaceMiner.GameObjects.Items
{
    public abstract class Armor : Gear
    {
        private const string damageElement = "DamageRes";

        private float damageResistance;
        protected float DamageResistance {
            get { return damageResistance; }
            private set { damageResistance = value; }
        }

        protected Armor(string name, GearType gearType, float radResistance, float damageResistance)
            : base(name, gearType, radResistance) {
            DamageResistance = damageResistance;
        }

        public override float NormalizedAmount {
            get {
                // Condition falls linearly as Damage rises: Damage 25 gives 0.75, and Damage of
                // 100 or more gives 0.
                return MathHelper.Clamp(1f - (Damage / 100f), 0f, 1f);
            }
        }

        public override void SetDamage(float amount)
        {
            // DamageResistance is a multiplier, not a percentage: at 0.75 a hit of 20 is recorded
            // as 15.
            base.SetDamage(amount * DamageResistance);
        }

        public override string GetInformation(bool withName)
        {
            string information = base.GetInformation(withName);

            if (String.IsNullOrEmpty(information))
            {
                return String.Format("{0}\n{1}",
                    GetDamageResistance(), GetRadiation());
            }

            // When Gear supplies text, the damage line follows it directly, with no newline added
            // between them.
            return String.Format("{0}{1}\n{2}\n{3}",
                information, GetDamage(), GetDamageResistance(), GetRadiation());
        }

        #region Protected Methods
        protected string GetDamageResistance()
        {
            // Shown as the share of damage removed, truncated to a whole number: 0.75 prints as
            // 25%.
            return String.Format("Damage Resistance: {0}%",
                   (int)((1f - DamageResistance) * 100f));
        }

        #endregion

        #region -
        public Armor() {}

        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);
            element.Add(new XAttribute(damageElement, DamageResistance));
            return element;
        }

        public override void Deserialize(XElement element)
        {
            // A missing attribute gives 0, which makes SetDamage pass on no damage and the text
            // show 100%.
            DamageResistance = element.GetFloatAttribute(damageElement, 0f);
            base.Deserialize(element);
        }

        #endregion
    }
}
