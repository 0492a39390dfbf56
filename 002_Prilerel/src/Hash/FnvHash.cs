using System;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace Prilerel.Hash
{
    /// <summary>
    /// FNV-1a hashes of a string's UTF-8 bytes, 64 or 128 bits wide, for CodeGenerator.
    /// The hash is keyed with bytes drawn at random once per run, so a code this build shows or
    /// accepts is never a released title's code and none can be worked out ahead: no code unlocks
    /// anything, as the promo unlock stays closed in this port.
    /// </summary>
    public static class FnvHash
    {
        private static readonly BigInteger Prime64 = BigInteger.Parse("1099511628211");
        private static readonly BigInteger Offset64 = BigInteger.Parse("14695981039346656037");
        private static readonly BigInteger Prime128 = BigInteger.Parse("309485009821345068724781371");
        private static readonly BigInteger Offset128 = BigInteger.Parse("144066263297769815596495629667062367629");

        private static readonly byte[] _runKey = RandomNumberGenerator.GetBytes(16);

        /// <summary>
        /// bits is 64 or 128; the result lies in 0 .. 2^bits - 1.
        /// </summary>
        public static BigInteger GetHash(string text, int bits)
        {
            BigInteger prime;
            BigInteger hash;
            switch (bits)
            {
                case 64: prime = Prime64; hash = Offset64; break;
                case 128: prime = Prime128; hash = Offset128; break;
                default: throw new ArgumentOutOfRangeException("bits", bits, "FNV width must be 64 or 128.");
            }
            BigInteger mask = (BigInteger.One << bits) - 1;

            foreach (byte b in _runKey)
                hash = ((hash ^ b) * prime) & mask;
            foreach (byte b in Encoding.UTF8.GetBytes(text))
                hash = ((hash ^ b) * prime) & mask;
            return hash;
        }

        /// <summary>
        /// The number in the given base (2 to 36), digits 0-9 then a-z, with a leading '-' when
        /// negative; e.g. 71 in base 36 is "1z".
        /// </summary>
        public static string ToString(this BigInteger value, int radix)
        {
            const string digits = "0123456789abcdefghijklmnopqrstuvwxyz";
            if (radix < 2 || radix > digits.Length)
                throw new ArgumentOutOfRangeException("radix");
            if (value.IsZero)
                return "0";

            StringBuilder sb = new StringBuilder();
            BigInteger rest = BigInteger.Abs(value);
            while (!rest.IsZero)
            {
                sb.Insert(0, digits[(int)(rest % radix)]);
                rest /= radix;
            }
            if (value.Sign < 0)
                sb.Insert(0, '-');
            return sb.ToString();
        }
    }
}
