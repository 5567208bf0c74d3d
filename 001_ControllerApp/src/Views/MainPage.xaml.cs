/*
 * Master-detail page code-behind that, on iOS only, fades the detail pane to half opacity while
 * the master menu is open and back to full when it closes.
 */
using System;
using ControllerApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ControllerApp.Helpers.ImageNameHelper;
using Xamarin.Forms.Internals;
using System.Runtime.CompilerServices;

namespace ControllerApp.Views
{
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        private void MainPage_OnIsPresentedChanged(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.iOS)
                return;

            // Opening the menu animates opacity to 0.5; closing it animates back to 1.
            Detail.FadeTo(IsPresented ? 0.5 : 1);
        }
    }
}
