/*
 * Plain data record pairing a SpaceMiner gear slot type with a rectangle and four integers named
 * for directions.
 */
using System;

using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;

namespace GarroRix
{
    public class GearInfoProperty
    {
        public Rectangle Bounds { get; set; }
        public GearType Type { get; set; }
        public int Up { get; set; }
        public int Down { get; set; }
        public int Left { get; set; }
        public int Right { get; set; }

    }
}
