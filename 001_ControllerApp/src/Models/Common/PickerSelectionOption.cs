/*
 * Models for a generic selection list. PickerItem is a selectable entry compared by its text, and
 * PickerSelectionOptions holds a titled item list and the current selection, keeping each item's
 * IsSelected flag in step with SelectedItem. ItemPicked is a callback the consumer assigns to
 * receive a chosen item. The derived option classes each carry one extra read-only value, fixed at
 * construction, alongside the title.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using Prism.Commands;
using Prism.Mvvm;

namespace ControllerApp.Models.Common
{
    /// <summary>
    /// IsSelected, which PickerSelectionOptions toggles, is not declared here and comes through the
    /// BaseSelectionVm base.
    /// </summary>
    public class PickerItem : BaseSelectionVm<object>, IEquatable<PickerItem>
    {
        private string _text;
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        /// <summary>
        /// Builds an "all" entry whose label comes from the report type's option text.
        /// </summary>
        public static PickerItem AllItem(ReportPickerType type) => new PickerItem { Text = type.GetReportsAllOption() };
        /// <summary>
        /// Falls back to the NotSet resource text when no text is passed.
        /// </summary>
        public static PickerItem AllItem(string? text = null) => new PickerItem { Text = text ?? AppResource.NotSet };
        public static PickerItem DisabledItem() => new PickerItem { Text = AppResource.Disabled };

        /// <summary>
        /// Optional asynchronous check attached to the item; it stays null unless assigned.
        /// </summary>
        public Func<Task<bool>>? Validate { get; set; }

        /// <summary>
        /// Equality compares Text alone, so two items with the same label count as equal whatever
        /// else differs between them.
        /// </summary>
        public bool Equals(PickerItem other)
        {
            if (other == null)
                return false;

            return this.Text == other.Text;
        }
    }

    public class PickerSelectionOptions : BindableBase
    {
        public PickerSelectionOptions(string title)
        {
            Title = title;
        }

        /// <summary>
        /// Defaults to true unless a caller turns it off.
        /// </summary>
        public bool GoBackOnSelect { get; set; } = true;
        public string Title { get; }
        private List<PickerItem> _items;
        public List<PickerItem> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        private PickerItem _selectedItem;
        public PickerItem SelectedItem
        {
            get => _selectedItem;
            // Clears the flag on the previous item before storing the new one and sets it on the
            // new one afterwards, so the flag follows the selection; assigning null just clears
            // it. Re-assigning the same item clears and then restores its flag.
            set
            {
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = false;
                }
                SetProperty(ref _selectedItem, value);
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Callback that receives a picked item; it is null until a consumer sets it.
        /// </summary>
        public Action<PickerItem> ItemPicked { get; set; }
    }

    public class OnlineEventSettingsSelectionPage : PickerSelectionOptions
    {
        public OnlineEventSettingsSelectionPage(OnlineEventSourceIndex type, string title) : base(title)
        {
            OnlineEventPickerType = type;
        }

        public OnlineEventSourceIndex OnlineEventPickerType { get; }
    }

    public class ReportPickerSelectionOptions : PickerSelectionOptions
    {
        /// <summary>
        /// The title comes from the report type through its option-name extension rather than from
        /// the caller.
        /// </summary>
        public ReportPickerSelectionOptions(ReportPickerType type) :
            base(type.GetReportOptionName())
        {
            PickerType = type;
        }

        public ReportPickerType PickerType { get; }
    }

    public class ExternalReaderPickerSelectionOptions : PickerSelectionOptions
    {
        public AccessMode AccessMode { get; }
        public ExternalReaderPickerSelectionOptions(AccessMode mode, string title) : base(title)
        {
            AccessMode = mode;
        }
    }

    public class SchemePickerSelectionOptions : PickerSelectionOptions
    {
        public LedForm Scheme { get; }
        public SchemePickerSelectionOptions(LedForm led, string title) : base(title)
        {
            Scheme = led;
        }
    }

    public class ControllerWorkModePickerSelectionOptions : PickerSelectionOptions
    {
        public ControllerWorkMode Mode { get; }

        public ControllerWorkModePickerSelectionOptions(ControllerWorkMode mode, string title) : base(title)
        {
            Mode = mode;
        }
    }

    public class ApbModePickerSelectionOptions : PickerSelectionOptions
    {
        public APBMode Mode { get; }

        public ApbModePickerSelectionOptions(APBMode mode, string title) : base(title)
        {
            Mode = mode;
        }
    }
}
