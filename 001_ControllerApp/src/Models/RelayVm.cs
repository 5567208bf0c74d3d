/*
 * Wraps a relay mode code as a selectable item with a resource name and description, a multi-line
 * title, and an editable time text whose default and label depend on the mode. Setting Code,
 * including from the base constructor, raises the entry label and visibility and fills Time with
 * the mode's default only while Time is empty, so an entered time survives a later mode change.
 */
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Resources;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ControllerApp.Models
{
    public class RelayVm : BaseTypeBindableBase<RelayMode>
    {
        public RelayVm(RelayMode code) : base(code, code.ToTextResource(), code.ToDescriptionResource())
        {
            RaisePropertyChanged(nameof(FormattedTitle));

            // Needed when the code equals the enum's default value: SetProperty then sees no
            // change, OnCodeChanged never runs, and Time would stay empty.
            if (string.IsNullOrEmpty(Time))
                Time = (Code == RelayMode.ImpulseMode) ? 0.5.ToString(CultureInfo.CurrentCulture) :
                    3.ToString();
        }

        public FormattedString FormattedTitle
        {
            get
            {
                var stringFormatted = new FormattedString
                {
                    Spans =
                    {
                        new Span
                        {
                            Text = Name + "\n",
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            LineHeight = 1.2
                        }
                    }
                };

                // Adds a short extra line between name and description on iOS only; other
                // platforms get an empty span.
                stringFormatted.Spans.Add(Device.RuntimePlatform == Device.iOS
                    ? new Span
                    {
                        Text = "\n",
                        LineHeight = 0.2
                    }
                    : new Span());

                stringFormatted.Spans.Add(new Span
                {
                    Text = Description,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                });

                return stringFormatted;
            }
        }

        protected override void OnCodeChanged()
        {
            RaisePropertyChanged(nameof(EntryText));
            RaisePropertyChanged(nameof(IsEntryVisible));

            // Runs from the base constructor before the default above and sets the mode's default.
            if (string.IsNullOrEmpty(Time))
                Time = (Code == RelayMode.ImpulseMode) ? 0.5.ToString(CultureInfo.CurrentCulture) :
                    3.ToString();
        }

        /// <summary>
        /// Held as text for the entry: the ImpulseMode default is 0.5 in the current culture, e.g.
        /// "0,5" where the decimal separator is a comma, and other modes default to "3".
        /// </summary>
        private string _time;
        /// <summary>
        /// Gets/sets time to set of relay mode.
        /// </summary>
        public string Time
        {
            get => _time;
            set => SetProperty(ref _time, value);
        }

        public bool IsEntryVisible => Code == RelayMode.ImpulseMode;

        public string EntryText => (Code == RelayMode.ImpulseMode) ? AppResource.ImpulseTime : AppResource.DelayTime;
    }
}
