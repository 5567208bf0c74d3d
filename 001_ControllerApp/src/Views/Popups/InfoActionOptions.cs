/*
 * Plain settings bag for an info popup: formatted title and body, two button labels, and a bool
 * callback.
 */
using System;
using Xamarin.Forms;

namespace ControllerApp.Views.Popups
{
    public class InfoActionOptions
    {
        public Action<bool> Callback { get; set; }

        public string ActionButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public FormattedString Text { get; set; }

        public FormattedString Title { get; set; }
    }
}
