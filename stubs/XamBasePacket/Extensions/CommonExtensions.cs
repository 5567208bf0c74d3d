// Stand-in for XamBasePacket (not served here): small extension helpers the app calls (colour hex, time range, enum description, array chunks).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Xamarin.Forms;

namespace XamBasePacket.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>"#RRGGBB", or "#AARRGGBB" when the colour is not opaque (Color.FromHex reads both).</summary>
        public static string GetHexString(this Color color)
        {
            int r = ToByte(color.R), g = ToByte(color.G), b = ToByte(color.B), a = ToByte(color.A);
            return a == 255 ? $"#{r:X2}{g:X2}{b:X2}" : $"#{a:X2}{r:X2}{g:X2}{b:X2}";
        }

        private static int ToByte(double component) => (int)Math.Round(Math.Clamp(component, 0, 1) * 255);
    }

    public static class TimeSpanExtensions
    {
        /// <summary>True when value lies in [from, to], both ends included.</summary>
        public static bool IsBetween(this TimeSpan value, TimeSpan from, TimeSpan to)
        {
            return value >= from && value <= to;
        }
    }

    public static class EnumExtensions
    {
        /// <summary>The [Description] text of the enum member, or its name when it has none.</summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }
    }

    public static class ArrayExtensions
    {
        /// <summary>Consecutive chunks of chunkSize elements (the last one may be shorter), each an array.</summary>
        public static IEnumerable<IEnumerable<T>> Split<T>(this T[] array, int chunkSize)
        {
            if (chunkSize <= 0)
                throw new ArgumentOutOfRangeException(nameof(chunkSize));
            for (var offset = 0; offset < array.Length; offset += chunkSize)
            {
                var chunk = new T[Math.Min(chunkSize, array.Length - offset)];
                Array.Copy(array, offset, chunk, 0, chunk.Length);
                yield return chunk;
            }
        }
    }
}
