/*
 * Drives the app's side menu. It builds a fixed list of menu entries, tracks the one currently
 * chosen, and on each choice navigates to that entry's path and runs its callback. Choices arrive
 * three ways, and all of them go through the SelectedMenu setter: the bound command, an aggregator
 * event carrying a list index, and an "activePage" navigation parameter matched against entry
 * text. An access-rights event rebuilds the list. Destroy drops both event subscriptions that the
 * constructor takes.
 */
using Acr.UserDialogs;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Constants = ControllerApp.Constants.Constants;

namespace ControllerApp.ViewModels
{
    public class MainPageViewModel : EvvirenViewModelBase, IDestructible
    {
        private readonly INavigationService _navigationService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// The entry currently highlighted; OnNavigatedTo may set this field directly to pick a
        /// default without triggering navigation.
        /// </summary>
        private ControllerMenuVm _selectedMenu;
        private ObservableCollection<ControllerMenuVm> _menuItems;
        private DelegateCommand<ControllerMenuVm> _selectMenuCommand;
        public MainPageViewModel(
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IUserDialogs dialogs)
            : base(dialogs)
        {
            _navigationService = navigationService;
            _eventAggregator = eventAggregator;
            // Both subscriptions stay active until Destroy unsubscribes them with the same handler
            // methods.
            _eventAggregator.GetEvent<SelectedMenuChanged>().Subscribe(OnMenuChanged);
            _eventAggregator.GetEvent<AccessRightsChangedEvent>().Subscribe(OnAccessRightsChanged);
            // The menu is built here, so it already exists when an event or OnNavigatedTo looks
            // entries up by index or by text.
            MenuItems = new ObservableCollection<ControllerMenuVm>(ItemsPerUser());
        }
        public ControllerMenuVm SelectedMenu
        {
            get { return _selectedMenu; }
            set
            {
                // Null and disabled entries are ignored entirely: nothing is highlighted,
                // navigated or invoked for them.
                if (value is null) return;
                if (!value.IsEnabled) return;

                // The previous highlight is cleared only when the new entry is selectable, so
                // choosing a non-selectable entry such as About leaves the current page
                // highlighted.
                if (_selectedMenu != null && value.Selectable)
                {
                    _selectedMenu.IsSelected = false;
                }

                // Keeps the previous entry so that a non-selectable entry can hand the selection
                // back once its action has run.
                var tempMenu = _selectedMenu;

                // The steps below run whether or not SetProperty saw a change, so choosing the
                // entry that is already current navigates to its page again.
                SetProperty(ref _selectedMenu, value);

                if (_selectedMenu.Selectable)
                    _selectedMenu.IsSelected = true;

                // NavigateAsync is not awaited, so the callback and the restore below run without
                // waiting for navigation to finish.
                if (!string.IsNullOrEmpty(_selectedMenu.NavigationPath))
                    _navigationService.NavigateAsync(_selectedMenu.NavigationPath);

                _selectedMenu.NavigationCallback?.Invoke();

                // Example: with Control Panel current, choosing About raises a change to About,
                // runs its popup callback, then sets Control Panel back and raises a change again.
                // If nothing was chosen before, About stays as SelectedMenu.
                if (!_selectedMenu.Selectable && tempMenu != null)
                {
                    SetProperty(ref _selectedMenu, tempMenu);
                }
            }
        }

        public ObservableCollection<ControllerMenuVm> MenuItems
        {
            get { return _menuItems; }
            set
            {
                SetProperty(ref _menuItems, value);
            }
        }

        /// <summary>
        /// The command is created on first use. It can't execute while IsBusy is true, and
        /// ObservesProperty re-evaluates that condition whenever IsBusy changes.
        /// </summary>
        public DelegateCommand<ControllerMenuVm> SelectMenuCommand =>
            _selectMenuCommand ?? (_selectMenuCommand = new DelegateCommand<ControllerMenuVm>(OnSelectMenu, arg => !IsBusy)
                .ObservesProperty(() => IsBusy));


        private void OnSelectMenu(ControllerMenuVm arg)
        {
            SelectedMenu = arg;
        }

        /// <summary>
        /// i indexes the current MenuItems in the order ItemsPerUser builds them, so 0 is the
        /// resource-information entry. Indexes at or past the end are ignored.
        /// </summary>
        private void OnMenuChanged(int i)
        {
            if (MenuItems.Count > i)
                SelectedMenu = MenuItems[i];
        }

        private void OnAccessRightsChanged()
        {
            // Replaces the collection with newly built entry objects, while _selectedMenu is left
            // pointing at the entry from the previous list.
            MenuItems = new ObservableCollection<ControllerMenuVm>(ItemsPerUser());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The parameter is compared with each entry's localized Text, ignoring case. A name
            // that matches no entry changes nothing.
            if (parameters.TryGetValue<string>("activePage", out var page))
            {
                var menu = MenuItems.FirstOrDefault(x => x.Text.Equals(page, StringComparison.OrdinalIgnoreCase));
                if (menu != null)
                {
                    SelectedMenu = menu;
                }
            }
            else if (_selectedMenu == null)
            {
                // With no explicit page and no prior choice, the second entry becomes the default.
                // Setting the field directly highlights it and raises the change without
                // navigating or running a callback.
                _selectedMenu = MenuItems.Skip(1).FirstOrDefault();
                if (_selectedMenu != null)
                {
                    _selectedMenu.IsSelected = true;
                }
                RaisePropertyChanged(nameof(SelectedMenu));
            }

            // When the parameters contain IgnoreKey, whatever its value, the base handler is
            // skipped.
            if (parameters.ContainsKey("IgnoreKey"))
                return;

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Entries are returned in display order, and that order is what OnMenuChanged's index
        /// refers to. Each call creates new objects, so their IsSelected flags start cleared.
        /// </summary>
        private IEnumerable<ControllerMenuVm> ItemsPerUser()
        {
            return new List<ControllerMenuVm>()
            {
                new ControllerMenuVm
                {
                    // Only the first entry has a separator, setting it apart from the page entries
                    // below it.
                    Text = AppResource.ResourceInformation,
                    NormalIcon = ImageNameHelper.ResourcesLimits,
                    SelectedIcon = ImageNameHelper.ResourcesLimits,
                    NavigationPath = "NavigationPage/LimitsInformationPage",
                    Separator = true
                },
                new ControllerMenuVm
                    {
                        Text = AppResource.ControlPamelTitle,
                        NormalIcon = ImageNameHelper.ControlPanel,
                        SelectedIcon = ImageNameHelper.ControlPanel,
                        NavigationPath = "NavigationPage/ControlPanelPage",
                    },
                    new ControllerMenuVm
                    {
                        Text = AppResource.ControlPoints,
                        NavigationPath = "NavigationPage/ControlPointsPage",
                        NormalIcon = ImageNameHelper.ControlPoints,
                        SelectedIcon = ImageNameHelper.ControlPoints,
                        HasLeftMargin = true
                    },
                    new ControllerMenuVm
                    {
                        Text = AppResource.KeyUsers,
                        NavigationPath = "NavigationPage/KeyUsersPage",
                        NormalIcon = ImageNameHelper.KeyUsers,
                        SelectedIcon = ImageNameHelper.KeyUsers,
                        HasLeftMargin = true
                    },
                    new ControllerMenuVm
                    {
                        Text = AppResource.Groups,
                        NavigationPath = $"NavigationPage/GroupsTabbedPage?title={AppResource.Groups}",
                        NormalIcon = ImageNameHelper.Groups,
                        SelectedIcon = ImageNameHelper.Groups,
                        HasLeftMargin = true
                    },
                    new ControllerMenuVm
                    {
                        Text = AppResource.AccessRights,
                        NavigationPath = "NavigationPage/AccessRightsTabbedPage",
                        NormalIcon = ImageNameHelper.AccessRights,
                        SelectedIcon = ImageNameHelper.AccessRights,
                        HasLeftMargin = true
                    },
                    new ControllerMenuVm
                    {
                        Text = AppResource.OnlineMonitor,
                        NavigationPath = "NavigationPage/OnlineEventsMonitorPage",
                        NormalIcon = ImageNameHelper.OnlineMonitor,
                        SelectedIcon = ImageNameHelper.OnlineMonitor,
                        HasLeftMargin = true
                    },
                    new ControllerMenuVm
                    {
                        Text = AppResource.Reports,
                        NavigationPath = "NavigationPage/ReportsPage",
                        NormalIcon = ImageNameHelper.Reports,
                        SelectedIcon = ImageNameHelper.Reports,
                        HasLeftMargin = true
                    },
                    new ControllerMenuVm
                    {
                        Text = AppResource.Tools,
                        NavigationPath = "NavigationPage/ToolsTabbedPage",
                        NormalIcon = ImageNameHelper.Tools,
                        SelectedIcon = ImageNameHelper.Tools,
                        HasLeftMargin = true
                    },
                    new ControllerMenuVm
                    {
                        Text = AppResource.Settings,
                        NavigationPath = "NavigationPage/RootSettingsPage",
                        NormalIcon = ImageNameHelper.Settings,
                        SelectedIcon = ImageNameHelper.Settings,
                        HasLeftMargin = true
                    },
                    new ControllerMenuVm
                    {
                    Text = AppResource.About,
                    NormalIcon = ImageNameHelper.About,
                    SelectedIcon = ImageNameHelper.About,
                    Selectable = false,
                    NavigationCallback = () =>
                    {
                        // The title line combines the app version, build number and environment
                        // string, and is bold at medium size, above a smaller subtitle span.
                        var formattedTitle = new FormattedString();
                        formattedTitle.Spans.Add(new Span
                        {
                            Text = $"EVVIREN Lite v{AppInfo.VersionString} ({AppInfo.BuildString}) {Constants.Constants.AppEnvironment.GetEnvironmentString()}\n",
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                            FontAttributes = FontAttributes.Bold
                        });
                        formattedTitle.Spans.Add(new Span
                        {
                            Text = "MOBILE ACCESS CONTROL SYSTEM",
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        });
                        // Each link span gets its own tap recognizer that opens the matching
                        // address through Launcher. The result of TryOpenAsync is not awaited or
                        // checked.
                        var site = new Span
                        {
                            Text = "http://www.vendor.example\n\n",
                            TextColor = Color.CornflowerBlue,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        };
                        var siteTap = new TapGestureRecognizer();
                        siteTap.Tapped += (sender, args) => Launcher.TryOpenAsync(new Uri("http://www.vendor.example"));
                        site.GestureRecognizers.Add(siteTap);
                        var p2pServices = new Span
                        {
                            Text = "http://p2p.vendor.example\n\n",
                            TextColor = Color.CornflowerBlue,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        };
                        var p2pServicesTap = new TapGestureRecognizer();
                        p2pServicesTap.Tapped += (sender, args) => Launcher.TryOpenAsync(new Uri("http://p2p.vendor.example"));
                        p2pServices.GestureRecognizers.Add(p2pServicesTap);
                        var support = new Span
                        {
                            Text = "sales@vendor.example",
                            TextColor = Color.CornflowerBlue,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };
                        var supportTap = new TapGestureRecognizer();
                        // The handler is async void, so an exception left uncaught here would
                        // reach no caller. Failures to open the mail composer are logged instead.
                        supportTap.Tapped += async (sender, args) =>
                        {
                            try
                            {
                                await Email.ComposeAsync("Subject", "Message", "sales@vendor.example");
                            }
                            catch (Exception ex)
                            {
                                LogError(ex);
                            }
                        };
                        support.GestureRecognizers.Add(supportTap);

                        // The body alternates a small plain label span with the link span it
                        // introduces, each pair ending in blank lines from the link text.
                        var formattedBody = new FormattedString
                        {
                            Spans =
                            {
                                new Span
                                {
                                    Text="Company site\n",
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                },
                                site,
                                new Span
                                {
                                    Text="P2PService\n",
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                },
                                p2pServices,
                                new Span
                                {
                                    Text="Support\n",
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                },
                                support
                            }
                        };
                        var formattedFooter = new FormattedString
                        {
                            Spans =
                            {
                                new Span
                                {
                                    // The year comes from the device clock each time the About
                                    // entry is chosen.
                                    Text=$"Copyright (c) {DateTime.Now.Year} Fenrevel technology Ltd",
                                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                                },
                            }
                        };
                        // The popup opens modally, and the three formatted strings are passed as
                        // navigation parameters under these keys. The returned task is not
                        // awaited.
                        _navigationService.NavigateAsync("AboutPopup",
                            new NavigationParameters
                            {
                                {"FormattedTitle", formattedTitle},
                                {"FormattedBody", formattedBody },
                                {"FormattedFooter" , formattedFooter }
                            },
                            useModalNavigation: true,
                            animated: true);
                    }
                }
            };
        }

        /// <summary>
        /// Removes the two subscriptions taken in the constructor, using the same handler methods,
        /// so that neither event reaches this view model afterwards.
        /// </summary>
        public void Destroy()
        {
            _eventAggregator.GetEvent<SelectedMenuChanged>().Unsubscribe(OnMenuChanged);
            _eventAggregator.GetEvent<AccessRightsChangedEvent>().Unsubscribe(OnAccessRightsChanged);
        }
    }
}
