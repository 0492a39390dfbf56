// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.GamerPrivilegeException, which MonoGame lacks: thrown when a gamer lacks a LIVE privilege; nothing here throws it.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivilegeException : Exception
    {
    }
}
