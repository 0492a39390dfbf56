/*
 * Fixed tint colours as byte RGB triples. Each named channel is 255 and every other channel is
 * 128, so no channel falls below half; White is 255 on all three.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Primitive;
using ZalbeTo;

namespace SpaceMiner.GameObjects.Items
{
    public static class LightColors
    {
        public static readonly Vector3b Red = new Vector3b(255, 128, 128);
        public static readonly Vector3b Green = new Vector3b(128, 255, 128);
        public static readonly Vector3b Blue = new Vector3b(128, 128, 255);
        public static readonly Vector3b Yellow = new Vector3b(255, 255, 128);
        public static readonly Vector3b Cyan = new Vector3b(128, 255, 255);
        public static readonly Vector3b Magenta = new Vector3b(255, 128, 255);
        public static readonly Vector3b White = new Vector3b(255, 255, 255);
    }
}
