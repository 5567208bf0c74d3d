/*
 * Scrolls the monitor list back to its first item whenever an OnlineMonitorItemAdded event is
 * published, through a subscription made in the constructor and removed in Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using ControllerApp.Events;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Monitor;
using ControllerApp.Views.Base;
using Prism.Events;
using Prism.Navigation;
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Monitor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlineEventsMonitorPage : ConfirmQuitBasePage, IDestructible
    {
        private readonly IEventAggregator _eventAggregator;

        public OnlineEventsMonitorPage(IUserDialogs userDialogs, ILogger logger, IEventAggregator eventAggregator) : base(
            logger, userDialogs)
        {
            _eventAggregator = eventAggregator;
            // The handler is dispatched to the UI thread, so it can touch MonitorList.
            _eventAggregator.GetEvent<OnlineMonitorItemAdded>().Subscribe(OnItemAdded, ThreadOption.UIThread);
            InitializeComponent();
        }

        private void OnItemAdded(ReportVm report)
        {   
            // The report argument is ignored, and nothing scrolls unless ItemsSource is a
            // non-empty IList<ReportVm>.
            if (MonitorList.ItemsSource is IList<ReportVm> list && list.Any())
            {
                // Item index 0 with group index -1 targets the first item of an ungrouped list.
                MonitorList.ScrollTo(0, -1, ScrollToPosition.MakeVisible, true);
            }
        }

        public void Destroy()
        {
            // Drops the aggregator's reference to this page once Prism destroys it.
            _eventAggregator.GetEvent<OnlineMonitorItemAdded>().Unsubscribe(OnItemAdded);
        }
    }
}
