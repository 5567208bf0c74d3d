// Stand-in for Mono.Android (not served here): Java.Util.BitSet, a growable set of bits.
using System.Collections;

namespace Java.Util
{
    public class BitSet : Java.Lang.Object
    {
        private BitArray _bits = new BitArray(64);

        public void Set(int bitIndex)
        {
            if (bitIndex >= _bits.Length) _bits.Length = bitIndex + 1;
            _bits[bitIndex] = true;
        }

        public bool Get(int bitIndex) => bitIndex < _bits.Length && _bits[bitIndex];

        public void Clear() => _bits.SetAll(false);
    }
}
