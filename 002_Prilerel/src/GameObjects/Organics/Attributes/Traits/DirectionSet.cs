/*
 * Pairs a list of DirectionCode values with an integer StartAge; the constructor sets both once,
 * keeping the given list reference rather than a copy.
 */
using System.Collections.Generic;
using Prilerel.Helpers;

namespace Prilerel.GameObjects.Organics.Attributes.Traits
{
    public class DirectionSet
    {
        public List<DirectionCode> Directions { get; protected set; }
        public int StartAge { get; protected set; }

        public DirectionSet(List<DirectionCode> directions, int startage)
        {
            Directions = directions;
            StartAge = startage;
        }
    }
}
