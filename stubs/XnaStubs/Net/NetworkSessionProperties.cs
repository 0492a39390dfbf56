// Stands in for XNA 4's Microsoft.Xna.Framework.Net.NetworkSessionProperties, which MonoGame lacks: the eight numbered values a session is described and searched by; a slot not set is null.
namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSessionProperties
    {
        readonly int?[] _values = new int?[8];

        public int? this[int index]
        {
            get { return _values[index]; }
            set { _values[index] = value; }
        }
    }
}
