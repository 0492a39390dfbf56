/*
 * Bit flags Supply, Relay and Load that can combine, so Supply|Load equals 5.
 */
using System;
using Prilerel.IO;

namespace SpaceMiner.GameObjects
{
    [Flags]
    public enum GridType
    {
        Supply = 1, Relay = 2, Load = 4,  
    }
}
