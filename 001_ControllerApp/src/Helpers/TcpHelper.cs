using System.Linq;

namespace ControllerApp.Helpers
{
    public static class TcpHelper
    {
        private const int MinRssi = -100;
        private const int MaxRssi = -55;

        /**
         * Calculates the level of the signal. This should be used any time a signal
         * is being shown.
         *
         * @param rssi The power of the signal measured in RSSI.
         * @param numLevels The number of levels to consider in the calculated level.
         * @return A level of the signal, given in the range of 0 to numLevels-1 (both inclusive).
         */
        public static int CalculateSignalLevel(int rssi, int numLevels)
        {
            // Example: with numLevels 5 and rssi -80, the result is 20 * 4 / 45 = 1.77, which
            // truncates to 1. Any rssi of -55 or above gives 4.
            if (rssi <= MinRssi)
            {
                return 0;
            }

            if (rssi >= MaxRssi)
            {
                return numLevels - 1;
            }
            float inputRange = (MaxRssi - MinRssi);
            float outputRange = (numLevels - 1);
            // The cast truncates toward zero, so the top level is returned only by the rssi >=
            // MaxRssi branch.
            return (int)((rssi - MinRssi) * outputRange / inputRange);
        }

        /// <summary>
        /// Returns the lowest id from currentId up to maxCount - 1 that is not in existIds, or null
        /// if all are taken. Example: {1, 2, 4} gives 3.
        /// </summary>
        public static int? GetFreeId(int[] existIds, int maxCount = 256, int currentId = 1)
        {
            for (int i = currentId; i < maxCount; i++)
            {
                if (!existIds.Contains(i))
                {
                    return i;
                }
            }

            return null;
        }
    }
}
