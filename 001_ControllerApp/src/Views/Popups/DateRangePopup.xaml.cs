/*
 * Shows a popup for choosing a from and to time, optionally prefilled, and hands the result to the
 * caller's callback before closing itself.
 */
using ControllerApp.Resources;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace ControllerApp.Views.Popups
{
    public partial class DateRangePopup
    {
        /// <summary>
        /// Receives both picker times on OK, or two nulls on Cancel, which is how callers tell the
        /// two apart.
        /// </summary>
        private readonly Action<TimeSpan?, TimeSpan?> _callback;

        public DateRangePopup(Action<TimeSpan?, TimeSpan?> callback, string title, TimeSpan? from = null, TimeSpan? to = null)
        {
            InitializeComponent();

            TitleLbl.Text = title;
            _callback = callback;

            if (from != null)
                fromTime.Time = from.Value;

            if (to != null)
                toTime.Time = to.Value;

        }

        private void OkClicked(object sender, EventArgs e)
        {
            _callback(fromTime.Time, toTime.Time);
            // Not awaited, so the callback has already run before the popup closes.
            PopupNavigation.Instance.RemovePageAsync(this);
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            _callback.Invoke(null, null);
            PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
