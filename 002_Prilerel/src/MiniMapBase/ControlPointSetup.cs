#region using directives

using System;
using Microsoft.Xna.Framework;

#endregion

namespace Prilerel.MiniMapBase
{
    /// <summary>
    /// Describes one capturable map point; the per-second and conversion arrays are indexed per
    /// side, so their lengths should match.
    /// </summary>
    public class ControlPointSetup
    {
        public String Name { get; set; }

        public Vector3 Position { get; set; }

        public float[] PossessionPointsPerSecond { get; set; }

        public float[] ConversionValue { get; set; }

        //the radius of the protected area that needs to be cleared of players while capping
        public float SphereRadius { get; set; }

        //the radius of the trigger volume for it to be considered in control
        public float CylinderRadius { get; set; }

        //the amount of time required to be in control of before converting
        public float TimeToConvert { get; set; }

    }

}
