// Stand-in for the colour-picker Java library behind 002 (not here): ColorPickerPreferenceManager, the colours saved under preference names (kept for the life of the process).
using System.Collections.Generic;
using Java.Interop;

namespace JavaSide.Colorpickerview
{
    [JavaClass("com/telmelor/colorpickerview/preference/ColorPickerPreferenceManager")]
    public sealed class ColorPickerPreferenceManager
    {
        private readonly Dictionary<string, int> _colors = new Dictionary<string, int>();

        private ColorPickerPreferenceManager()
        {
        }

        public static ColorPickerPreferenceManager Instance { get; } = new ColorPickerPreferenceManager();

        /// <summary>
        /// This stub ignores the context and keeps colours in memory, where the library stores them
        /// in SharedPreferences.
        /// </summary>
        [JavaMember("getInstance.(Landroid/content/Context;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;")]
        public static ColorPickerPreferenceManager GetInstance(object context) => Instance;

        [JavaMember("setColor.(Ljava/lang/String;I)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;")]
        public ColorPickerPreferenceManager SetColor(string name, int color)
        {
            lock (_colors) _colors[name ?? ""] = color;
            return this;
        }

        [JavaMember("getColor.(Ljava/lang/String;I)I")]
        public int GetColor(string name, int defaultColor)
        {
            lock (_colors) return name != null && _colors.TryGetValue(name, out var color) ? color : defaultColor;
        }
    }
}
