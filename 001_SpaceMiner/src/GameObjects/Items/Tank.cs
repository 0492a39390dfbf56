/*
 * Gas tank gear whose capacity and contents are measured in hours of supply. Use drains hours and
 * returns any shortfall through its ref argument, and Fill adds hours and returns any overflow the
 * same way. Amount and the display strings use a whole-number percentage. XML stores the exact
 * time, while binary packing keeps only a one-byte fraction of Capacity.
 */
using System;
using System.Xml.Linq;
using Prilerel.IO;
using ZalbeTo;

namespace SpaceMiner.GameObjects.Items
{
    public class Tank : Gear
    {
        public float Capacity { get; private set; }
        public float Time { get; private set; }
        public float Amount { get { return (int)(NormalizedAmount * 100); } }
        public override float NormalizedAmount { get { return Time / Capacity; } }
        public GasType Contents { get; set; }        

        public Tank(string name, GasType gasType, float time, float fillAmount)
            : base(name, GearType.Tank)
        {
            Capacity = time;
            Contents = gasType;
            // The initial fill is clamped to capacity, so a fill amount larger than time gives a
            // full tank.
            Time = Math.Min(time, fillAmount);
        }

        protected override BaseItem Clone()
        {
            // A clone is always full, whatever this tank holds.
            return new Tank(Name, Contents, Capacity, Capacity);
        }

        public void Fill()
        {
            Time = Capacity;
        }

        /// <summary>
        /// Free space is computed from the whole-number Amount. For example, Capacity 10 and Time
        /// 4.56 give Amount 45 and n 5.5. Adding 6 then fills the tank and leaves 0.5 in time,
        /// while adding 2 gives Time 6.56 and sets time to 0.
        /// </summary>
        public void Fill(ref float time)
        {
            var n = Capacity - Amount / 100 * Capacity;
            if (time > n)
            {
                Time = Capacity;
                time = time - n;
            }
            else
            {
                Time += time;
                time = 0;
            }
        }

        public bool IsEmpty()
        {
            return Time < 0.001;
        }

        /// <summary>
        /// When the tank holds enough, the hours are subtracted, hours is set to 0 and the method
        /// returns true. Otherwise the tank is emptied, the unmet remainder stays in hours, and it
        /// returns false. Either way, the air tutorial is shown once less than a third of capacity
        /// remains.
        /// </summary>
        public virtual bool Use(ref float hours)
        {
            var flag = false;
            if (Time >= hours)
            {
                Time -= hours;
                hours = 0;
                flag = true;

            }
            else
            {
                hours = hours - Time;
                Time = 0;
            }
            if (Time < Capacity / 3.0)
                ShowTutorial(TutorialTypes.Air);
            return flag;
        }       

        public override string ToString()
        {
            return String.Format("{0} : {1}% of {2} hours", Name, (int)Amount, Capacity);
        }

        public override string GetInformation(bool withName)
        {
            return String.Format("{0}Capacity: {1} Hours\nRemaining: {2}%", base.GetInformation(withName), Capacity, (int)Amount);
        }

        #region Serialization

        const string CapacityAttrib = "Capacity";
        const string TimeAttrib = "Time";
        const string ContentsAttrib = "Contents";

        public Tank() { }

        public override XElement Serialize(string elementName)
        {
            var element = base.Serialize(elementName);
            element.Add(new XAttribute(CapacityAttrib, Capacity));
            element.Add(new XAttribute(TimeAttrib, Time));
            element.Add(new XAttribute(ContentsAttrib, (int)Contents));
            return element;
        }

        public override void Deserialize(XElement element)
        {            
            // A missing Capacity defaults to 2 and a missing Time to 0, so a bare element loads as
            // an empty two-hour tank.
            Capacity = element.GetFloatAttribute(CapacityAttrib, 2);
            Time = element.GetFloatAttribute(TimeAttrib, 0);
            Contents = (GasType)element.GetIntAttribute(ContentsAttrib, 0);
            base.Deserialize(element);
        }

        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            base.Pack(buffer);
            buffer.Write((byte)(NormalizedAmount * 255));
        }

        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            base.UnPack(buffer);
            var normalized = buffer.ReadByte() / (float)255;
            // Capacity must already be set for this to restore the fill.
            Time = Capacity * normalized;
        }

        #endregion
    }
}
