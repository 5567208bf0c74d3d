/*
 * Adds a bindable visibility switch to a toolbar item: when IsVisible changes, the item inserts
 * itself at the front of its parent page's ToolbarItems or removes itself from them. The list
 * change is posted to the main thread, so it happens after the property setter has returned.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ControllerApp.Controls
{
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible),
            typeof(bool), typeof(BindableToolbarItem), true, BindingMode.TwoWay, propertyChanged: OnIsVisibleChanged);

        static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is BindableToolbarItem toolbarItem)
            {
                // Before the item has a parent page there is no list to change, so the new value
                // is only stored.
                if (toolbarItem.Parent == null) return;
                var page = (ContentPage) toolbarItem.Parent;
                var toolbarItems = page.ToolbarItems;

                if ((bool) newvalue == true)
                {
                    if (!toolbarItems.Contains(toolbarItem))
                    {
                        Device.BeginInvokeOnMainThread(() => toolbarItems.Insert(0, toolbarItem));
                    }
                }
                else
                {
                    if (toolbarItems.Contains(toolbarItem))
                    {
                        Device.BeginInvokeOnMainThread(() => toolbarItems.Remove(toolbarItem));
                    }
                }
            }
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }
    }
}
