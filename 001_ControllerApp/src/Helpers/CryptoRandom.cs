/*
 * Supplies uniformly distributed integers in a range by subclassing Random and drawing from a
 * cryptographic generator. Each attempt reads four random bytes as a uint and rejects values that
 * would bias the modulo. Dispose releases the generator once, and later calls do nothing.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ControllerApp.Helpers
{
    public class CryptoRandom : Random, IDisposable
    {
        private RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();

        private bool _isDisposed = false;

        public override int Next(int minValue, int maxValue)
        {
            if (minValue >= maxValue)
            {
                throw new ArgumentOutOfRangeException("minValue must be lower than maxValue");
            }

            // Long arithmetic keeps the width exact even for the full int range. Example: 0..10
            // gives diff 10 and upperBound 4294967290, so draws at or above that are retried and
            // each of the ten results has equal odds.
            long diff = (long)maxValue - minValue;
            long upperBound = (uint.MaxValue / diff) * diff;

            uint ui;
            do
            {
                ui = GetRandomUInt();
            } while (ui >= upperBound);
            // The result lies in [minValue, maxValue), so maxValue itself is never returned.
            return (int)(minValue + (ui % diff));
        }

        private uint GetRandomUInt()
        {
            return BitConverter.ToUInt32(GenerateRandomBytes(4), 0);
        }

        private byte[] GenerateRandomBytes(int bytesNumber)
        {
            byte[] buffer = new byte[bytesNumber];
            _rng.GetBytes(buffer);
            return buffer;
        }

        public void Dispose()
        {
            if (!_isDisposed)
            {
                _rng.Dispose();
                _rng = null;
                _isDisposed = true;
            }
        }

    }
}
