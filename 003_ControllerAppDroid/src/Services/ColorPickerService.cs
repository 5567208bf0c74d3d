/*
 * Shows the library's colour-picker dialog and turns its button callbacks into a Task<Color>. A
 * TaskCompletionSource is completed by the positive listener with the picked colour, or by the
 * negative button with Color.Default. Because both use TrySetResult, only the first outcome
 * counts. The starting colour reaches the dialog through the library's preference store under
 * preferenceName.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Com.Telmelor.Colorpickerview;
using Com.Telmelor.Colorpickerview.Listeners;
using Com.Telmelor.Colorpickerview.Preference;
using ControllerApp.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ColorPicker.Droid
{
    /// <summary>
    /// Shows the colour-picker dialog over the activity and gives the picked colour, or Color.Default when it is
    /// cancelled.
    /// </summary>
    public class ColorPickerService : IColorPickerService
    {
        private readonly Context _context;

        public ColorPickerService(Context context)
        {
            _context = context;
        }

        public Task<Color> ShowColorPicker(string title, string cancel, string ok, Color current, string preferenceName)
        {
            var result = new TaskCompletionSource<Color>();

            // The dialog's picker starts from the colour saved under the preference name; an unset colour keeps the saved one.
            if (current != Color.Default)
            {
                // This must run before the builder shows the dialog, so the picker reads the new
                // colour when it opens.
                ColorPickerPreferenceManager.GetInstance(_context).SetColor(preferenceName, current.ToAndroid());
            }

            new ColorPickerDialog.Builder(_context)
                .SetPreferenceName(preferenceName)
                .SetPositiveButton(ok, new ColorEnvelopeListener(envelope =>
                    result.TrySetResult(new Android.Graphics.Color(envelope.Color).ToColor())))
                .AttachAlphaSlideBar(false)
                .AttachBrightnessSlideBar(true)
                .SetTitle(title)
                .SetNegativeButton(cancel, (sender, e) => result.TrySetResult(Color.Default))
                .Show();

            return result.Task;
        }

        /// <summary>
        /// Adapts a .NET delegate to the Java listener interface; deriving from Java.Lang.Object
        /// gives it a Java peer the dialog can hold.
        /// </summary>
        private sealed class ColorEnvelopeListener : Java.Lang.Object, IColorEnvelopeListener
        {
            private readonly Action<ColorEnvelope> _selected;

            public ColorEnvelopeListener(Action<ColorEnvelope> selected)
            {
                _selected = selected;
            }

            public void OnColorSelected(ColorEnvelope envelope, bool fromUser)
            {
                _selected(envelope);
            }
        }
    }
}
