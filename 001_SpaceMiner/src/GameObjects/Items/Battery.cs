/*
 * Rechargeable battery gear that tracks a capacity (Power) and a current charge. Other code drains
 * it with Discharge and fills it with Recharge or Consume, which hand back unused energy through a
 * ref parameter. The charge is saved exactly to XML, but binary packing stores it only as a
 * fraction of capacity in one byte.
 */
using System;
using System.Xml.Linq;
using Prilerel.IO;
using ZalbeTo;

namespace SpaceMiner.GameObjects.Items
{
    public class Battery : Gear, ILoad
    {
        int power;
        float powerUse;
        float availablePower;
        int _level;

        public int Level { get { return _level; } private set { _level = value; } }

        public int Power
        {
            get { return power; }
            // Setting the capacity also sets the per-use rate, for example 600 gives 0.01.
            set
            {
                power = value;                
                powerUse = power / 60000f;
            }
        }

        public void Recharge()
        {
            availablePower = power;
        }
       
        /// <summary>
        /// The parameter shadows the field. The charge is topped up, any excess over capacity is
        /// cut off, and the surplus is written back. For example, capacity 400, charge 350 and 100
        /// offered give 450, so charge becomes 400 and power returns 50. When nothing overflows,
        /// power returns 0.
        /// </summary>
        public void Recharge(ref float power)
        {            
            availablePower += power;            
            var n = availablePower - this.power;
            if (n > 0)
            {
                availablePower = this.power;
            }
            power = Math.Max(n, 0);
        }

        public Battery(string name, int kilowatts)
            : base(name, GearType.Battery)
        {
            Power = kilowatts;
            availablePower = Power;
            DetermineLevel(kilowatts);
        }
        
        /// <summary>
        /// 600 maps to level 3 and 400 to level 2. 250 and every other value map to level 1.
        /// </summary>
        private void DetermineLevel(int power)
        {
            switch (power)
            {
                case 600:
                    Level = 3;
                    break;
                case 400:
                    Level = 2;
                    break;
                case 250:
                    Level = 1;
                    break;
                default:
                    Level = 1;
                    break;
            }
        }

        /// <summary>
        /// The draw is all or nothing: a request larger than the charge leaves the charge untouched
        /// and returns false. After a successful draw that leaves less than 70% charge, the energy
        /// tutorial is shown.
        /// </summary>
        public bool Discharge(float power)
        {
            if (power > availablePower)
                return false;
            else
                availablePower -= power;
            if (availablePower/Power < 0.7)
                ShowTutorial(TutorialTypes.Energy);

            return true;
        }

        /// <summary>
        /// Takes only what fits from the offered amount. For example, capacity 400, charge 380 and
        /// 50 offered give charge 400, leftover 30, and true. It returns false when the battery is
        /// already full or nothing was offered.
        /// </summary>
        public bool Consume(ref float power)
        {
            if (availablePower >= Power)
                return false;
            var n = Math.Min(Power - availablePower, power);
            availablePower += n;
            power = power - n;
            return n > 0;
        }

        public float PowerUse { get { return powerUse; } }
        public float PercentPower { get { return NormalizedAmount * 100; } }
        public float PowerAmount { get { return availablePower; } }
        public override float NormalizedAmount { get { return availablePower / Power; } }


        protected override BaseItem Clone()
        {
            return new Battery(Name, Power);
        }

        public override string GetInformation(bool withName)
        {
            return String.Format("{0}Power: {1}KwH\nCharge: {2}%", base.GetInformation(withName), Power, (int)PercentPower);
        }



        #region Serialization

        public Battery() { }

        public override XElement Serialize(string elementName)
        {
            var element = base.Serialize(elementName);
            element.Add(new XAttribute("Power", Power));
            element.Add(new XAttribute("AvailablePower", availablePower));
            return element;
        }

        public override void Deserialize(XElement element)
        {
            // Capacity is restored first, then Level from it, then the charge. Missing attributes
            // become 0.
            Power = element.GetIntAttribute("Power", 0);
            DetermineLevel(Power);
            availablePower = element.GetFloatAttribute("AvailablePower", 0);
            base.Deserialize(element);
        }

        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            base.Pack(buffer);
            // The charge fraction is scaled to 0–255, so 0.5 is written as 127.
            buffer.Write((byte)(NormalizedAmount * 255));            
        }

        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            base.UnPack(buffer);
            var percent = buffer.ReadByte() / (float)255;
            // The result depends on Power already holding the capacity. A byte of 127 gives about
            // 0.498 of capacity, so the round trip loses a little precision.
            availablePower = Power * percent;                     
        }

        #endregion
    }
}
