// Stand-in for the colour-picker Java library behind 002 (not here): ColorPickerView and its Builder, ActionMode and ColorEnvelope; the view keeps its listener, preference name and colour, and tells its listener of a colour.
using System.Globalization;
using Java.Interop;

namespace JavaSide.Colorpickerview
{
    /// <summary>
    /// Holds values only and draws nothing; the library's class is an Android view that is laid out
    /// and touched on screen.
    /// </summary>
    [JavaClass("com/telmelor/colorpickerview/ColorPickerView")]
    public class ColorPickerView
    {
        public const int White = unchecked((int)0xFFFFFFFF);
        private int? _selected;

        [JavaMember("(Landroid/content/Context;)V")]
        public ColorPickerView(object context)
        {
            Context = context;
        }

        public object Context { get; }

        [JavaMember("colorListener.Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;")]
        public object ColorListener { get; set; }

        [JavaMember("getPreferenceName.()Ljava/lang/String;")]
        public string PreferenceName { get; set; }

        [JavaMember("getActionMode.()Lcom/telmelor/colorpickerview/ActionMode;")]
        public ActionMode ActionMode { get; set; } = ActionMode.Always;

        /// <summary>
        /// The drawables are only stored here; the library's view draws the palette and the
        /// selector with them.
        /// </summary>
        public object PaletteDrawable { get; set; }
        public object SelectorDrawable { get; set; }

        // The selected colour; until one is selected, the one saved under the preference name (white when none is).
        [JavaMember("getColor.()I")]
        public int Color => _selected ?? ColorPickerPreferenceManager.Instance.GetColor(PreferenceName, White);

        [JavaMember("getColorEnvelope.()Lcom/telmelor/colorpickerview/ColorEnvelope;")]
        public ColorEnvelope ColorEnvelope => new ColorEnvelope(Color);

        [JavaMember("setPreferenceName.(Ljava/lang/String;)V")]
        public void SetPreferenceName(string preferenceName) => PreferenceName = preferenceName;

        [JavaMember("setActionMode.(Lcom/telmelor/colorpickerview/ActionMode;)V")]
        public void SetActionMode(ActionMode actionMode) => ActionMode = actionMode;

        [JavaMember("setColorListener.(Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)V")]
        public void SetColorListener(object colorListener) => ColorListener = colorListener;

        [JavaMember("setPaletteDrawable.(Landroid/graphics/drawable/Drawable;)V")]
        public void SetPaletteDrawable(object drawable) => PaletteDrawable = drawable;

        [JavaMember("setSelectorDrawable.(Landroid/graphics/drawable/Drawable;)V")]
        public void SetSelectorDrawable(object drawable) => SelectorDrawable = drawable;

        // A colour selected on the view: it is kept and saved under the preference name.
        public void Select(int color)
        {
            _selected = color;
            // Saved at once on each selection here; the library saves the picker's data under the
            // preference name when the view is detached from its window.
            if (PreferenceName != null) ColorPickerPreferenceManager.Instance.SetColor(PreferenceName, color);
        }

        // Selects the colour and tells the colour listener (a ColorListener hears the int, a ColorEnvelopeListener the envelope).
        [JavaMember("fireColorListener.(IZ)V")]
        public void FireColorListener(int color, bool fromUser)
        {
            Select(color);
            Notify(ColorListener, color, fromUser);
        }

        internal static void Notify(object listener, int color, bool fromUser)
        {
            if (JavaVm.IsInstanceOf(listener, "com/telmelor/colorpickerview/listeners/ColorEnvelopeListener"))
                JavaVm.Call(listener, "onColorSelected", "(Lcom/telmelor/colorpickerview/ColorEnvelope;Z)V", new ColorEnvelope(color), fromUser);
            else if (JavaVm.IsInstanceOf(listener, "com/telmelor/colorpickerview/listeners/ColorListener"))
                JavaVm.Call(listener, "onColorSelected", "(IZ)V", color, fromUser);
        }
    }

    [JavaClass("com/telmelor/colorpickerview/ColorPickerView$Builder")]
    public sealed class ColorPickerViewBuilder
    {
        private readonly object _context;
        private object _colorListener;
        private string _preferenceName;
        private ActionMode _actionMode = ActionMode.Always;
        private object _palette;
        private object _selector;

        [JavaMember("(Landroid/content/Context;)V")]
        public ColorPickerViewBuilder(object context)
        {
            _context = context;
        }

        [JavaMember("setColorListener.(Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;")]
        public ColorPickerViewBuilder SetColorListener(object colorListener) { _colorListener = colorListener; return this; }

        [JavaMember("setPreferenceName.(Ljava/lang/String;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;")]
        public ColorPickerViewBuilder SetPreferenceName(string preferenceName) { _preferenceName = preferenceName; return this; }

        [JavaMember("setActionMode.(Lcom/telmelor/colorpickerview/ActionMode;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;")]
        public ColorPickerViewBuilder SetActionMode(ActionMode actionMode) { _actionMode = actionMode; return this; }

        [JavaMember("setPaletteDrawable.(Landroid/graphics/drawable/Drawable;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;")]
        public ColorPickerViewBuilder SetPaletteDrawable(object palette) { _palette = palette; return this; }

        [JavaMember("setSelectorDrawable.(Landroid/graphics/drawable/Drawable;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;")]
        public ColorPickerViewBuilder SetSelectorDrawable(object selector) { _selector = selector; return this; }

        [JavaMember("build.()Lcom/telmelor/colorpickerview/ColorPickerView;")]
        public ColorPickerView Build() => new ColorPickerView(_context)
        {
            ColorListener = _colorListener,
            PreferenceName = _preferenceName,
            ActionMode = _actionMode,
            PaletteDrawable = _palette,
            SelectorDrawable = _selector,
        };
    }

    // When the listener hears of a colour: at every move (ALWAYS) or when the finger is lifted (LAST); a colour picked at the screen is one of each.
    [JavaClass("com/telmelor/colorpickerview/ActionMode")]
    public sealed class ActionMode
    {
        /// <summary>
        /// A class with two fixed instances here; the library's ActionMode is a Java enum, so it
        /// also has values() and ordinal().
        /// </summary>
        private ActionMode(string name)
        {
            Name = name;
        }

        public string Name { get; }

        [JavaMember("ALWAYS.Lcom/telmelor/colorpickerview/ActionMode;")]
        public static readonly ActionMode Always = new ActionMode("ALWAYS");

        [JavaMember("LAST.Lcom/telmelor/colorpickerview/ActionMode;")]
        public static readonly ActionMode Last = new ActionMode("LAST");

        public override string ToString() => Name;
    }

    // A colour as the listeners receive it: the packed ARGB int, its hex code (AARRGGBB) and its four components.
    [JavaClass("com/telmelor/colorpickerview/ColorEnvelope")]
    public sealed class ColorEnvelope
    {
        public ColorEnvelope(int color)
        {
            Color = color;
            HexCode = ((uint)color).ToString("X8", CultureInfo.InvariantCulture);
            Argb = new[] { (color >> 24) & 0xFF, (color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF };
        }

        [JavaMember("getColor.()I")]
        public int Color { get; }

        [JavaMember("getHexCode.()Ljava/lang/String;")]
        public string HexCode { get; }

        [JavaMember("getArgb.()[I")]
        public int[] Argb { get; }
    }
}
