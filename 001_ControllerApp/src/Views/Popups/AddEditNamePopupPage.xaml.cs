/*
 * Bundles the title and description text, entry defaults, validation message, keyboard type and
 * two string callbacks that configure a simple add/edit entry popup.
 */
using ControllerApp.ViewModels.Popups;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    public class SimpleAddEditOptions
    {
        public FormattedString FormattedTitle { get; set; }
        public FormattedString FormattedDescription { get; set; }
        public string EntryText { get; set; }
        public string EntryPlaceholder { get; set; }
        /// <summary>
        /// Defaults to a fixed English message unless the caller sets one.
        /// </summary>
        public string RequiredValidationMessage { get; set; } = "Field is required";
        public Action<string> Callback { get; set; }
        public Xamarin.Forms.Keyboard KeyboardType { get; set; } = Keyboard.Text;
        /// <summary>
        /// Unlike Callback, this returns a task that yields a response for the entered string.
        /// </summary>
        public Func<string, System.Threading.Tasks.Task<XamBasePacket.Bases.IResponse>> TaskCallback { get; set; }
    }
}
