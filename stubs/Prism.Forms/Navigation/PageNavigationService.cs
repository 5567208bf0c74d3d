// Stand-in for Prism.Forms + Prism.Plugin.Popups (not served here): page-scoped navigation by URI (absolute/relative, ../, queries, NavigationPage, flyout Detail, createTab/selectedTab, popups) with the view-model lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.Mvvm;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public class NavigationException : Exception
    {
        public NavigationException(string message, Page page = null) : base(message)
        {
            Page = page;
        }

        public Page Page { get; }
    }

    /// <summary>The names pages are registered under, and the page factory the application supplies.</summary>
    public static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        public static void Register(string name, Type pageType)
        {
            lock (Pages) Pages[name] = pageType;
        }

        public static Type GetPageType(string name)
        {
            lock (Pages) return Pages.TryGetValue(name, out var type) ? type : null;
        }

        public static string GetPageName(Type pageType)
        {
            lock (Pages) return Pages.FirstOrDefault(p => p.Value == pageType).Key;
        }

        /// <summary>Builds a page of the given type (the application points this at its container).</summary>
        public static Func<Type, object> PageFactory { get; set; } = Activator.CreateInstance;

        /// <summary>Set by RegisterPopupNavigationService: PopupPages then go onto the popup stack.</summary>
        public static bool PopupsEnabled { get; set; }
    }

    public class PageNavigationService : INavigationService
    {
        private static readonly ConditionalWeakTable<Page, object> PrismPopups = new ConditionalWeakTable<Page, object>();
        private static readonly HashSet<Page> PoppingByService = new HashSet<Page>();
        private static bool _popupHandlerAttached;

        public PageNavigationService(Page page = null)
        {
            Page = page;
            AttachPopupHandler();
        }

        /// <summary>The page this service navigates from; null for the application's service (then the shown page).</summary>
        public Page Page { get; set; }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => Run(() => NavigateInternal(name, parameters ?? new NavigationParameters(), useModalNavigation, animated));

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => NavigateAsync(uri.OriginalString, parameters, useModalNavigation, animated);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => Run(() => GoBackInternal(parameters ?? new NavigationParameters(), useModalNavigation, animated));

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
            => Run(() => GoBackToRootInternal(parameters ?? new NavigationParameters()));

        private static async Task<INavigationResult> Run(Func<Task> navigation)
        {
            try
            {
                await navigation();
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Navigation failed: " + ex);
                return new NavigationResult { Success = false, Exception = ex };
            }
        }

        // ---------------------------------------------------------------- forward

        private async Task NavigateInternal(string path, INavigationParameters parameters, bool? useModal, bool animated)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException("Empty navigation path", nameof(path));
            bool absolute = path.StartsWith("/", StringComparison.Ordinal);
            var segments = new Queue<string>(path.Split('/').Where(s => s.Length > 0));
            if (absolute)
            {
                await NavigateAbsolute(segments, parameters, useModal, animated);
                return;
            }

            int up = 0;
            while (segments.Count > 0 && segments.Peek() == "..")
            {
                segments.Dequeue();
                up++;
            }

            Page current = Page ?? GetVisiblePage();
            NavigationPage navPage = up > 0 ? FindNavigationPage(current) : null;
            List<Page> toRemove = null;
            if (up > 0)
            {
                if (navPage == null) throw new NavigationException("'../' needs a page inside a NavigationPage", current);
                var stack = navPage.Navigation.NavigationStack;
                toRemove = stack.Skip(Math.Max(0, stack.Count - up)).ToList();
            }

            if (segments.Count > 0)
                await ProcessSegments(current, segments, parameters, useModal, animated);

            if (toRemove != null)
            {
                foreach (var page in toRemove)
                {
                    if (navPage.Navigation.NavigationStack.Contains(page) && navPage.Navigation.NavigationStack.Count > 1)
                    {
                        navPage.Navigation.RemovePage(page);
                        Destroy(page);
                    }
                }
            }
        }

        private async Task NavigateAbsolute(Queue<string> segments, INavigationParameters parameters, bool? useModal, bool animated)
        {
            if (segments.Count == 0) throw new NavigationException("Absolute navigation needs a page name");
            string rootSegment = segments.Dequeue();
            var root = CreatePage(rootSegment);
            if (segments.Count > 0)
                await ProcessSegments(root, segments, parameters, null, animated);

            var app = Application.Current ?? throw new NavigationException("No Application.Current to show the page in");
            var oldMain = app.MainPage;
            var oldModals = oldMain?.Navigation.ModalStack.ToList() ?? new List<Page>();
            var oldPopups = PopupNavigation.Instance.PopupStack.ToList();
            var from = GetVisiblePage();

            await DoNavigate(from, root, SegmentParameters(rootSegment, parameters), async () =>
            {
                foreach (var popup in oldPopups.AsEnumerable().Reverse())
                {
                    lock (PoppingByService) PoppingByService.Add(popup);
                    try { await PopupNavigation.Instance.RemovePageAsync(popup, false); }
                    finally { lock (PoppingByService) PoppingByService.Remove(popup); }
                }
                if (oldMain != null)
                {
                    for (int i = oldModals.Count; i > 0; i--)
                        await oldMain.Navigation.PopModalAsync(false);
                }
                app.MainPage = root;
            });

            foreach (var popup in oldPopups.AsEnumerable().Reverse()) Destroy(popup);
            foreach (var modal in oldModals.AsEnumerable().Reverse()) Destroy(modal);
            if (oldMain != null && !ReferenceEquals(oldMain, root)) Destroy(oldMain);
        }

        /// <summary>Shows the segments starting from <paramref name="current"/> (which may not be on screen yet).</summary>
        private async Task ProcessSegments(Page current, Queue<string> segments, INavigationParameters parameters, bool? useModal, bool animated)
        {
            if (segments.Count == 0) return;
            string segment = segments.Dequeue();

            if (current is FlyoutPage flyout && useModal != true)
            {
                var newDetail = CreatePage(segment);
                await ProcessSegments(newDetail, segments, parameters, null, animated);
                var oldDetail = flyout.Detail;
                await DoNavigate(oldDetail == null ? null : GetDeepestPage(oldDetail), newDetail, SegmentParameters(segment, parameters), () =>
                {
                    flyout.Detail = newDetail;
                    // This stub always closes the flyout. Prism leaves it open when the flyout
                    // page or its view model implements IFlyoutPageOptions with
                    // IsPresentedAfterNavigation set to true.
                    flyout.IsPresented = false;
                    return Task.CompletedTask;
                });
                if (oldDetail != null) Destroy(oldDetail);
                return;
            }

            if (current is NavigationPage navigationPage && useModal != true)
            {
                await PushOnto(navigationPage, segment, segments, parameters, animated);
                return;
            }

            var next = CreatePage(segment);
            if (next is PopupPage popup && PageNavigationRegistry.PopupsEnabled)
            {
                await ProcessSegments(next, segments, parameters, null, animated);
                var popupsBelow = PopupNavigation.Instance.PopupStack;
                var from = popupsBelow.Count > 0 ? popupsBelow[popupsBelow.Count - 1] : GetVisiblePage();
                await DoNavigate(from, popup, SegmentParameters(segment, parameters), async () =>
                {
                    PrismPopups.AddOrUpdate(popup, null);
                    await PopupNavigation.Instance.PushAsync(popup, animated);
                });
                return;
            }

            var owner = FindNavigationPage(current);
            bool modal = useModal ?? owner == null;
            if (!modal && owner != null)
            {
                // Pushed onto the NavigationPage that holds the current page; further segments follow on the same stack.
                await DoNavigate(current, next, SegmentParameters(segment, parameters), () => owner.PushAsync(next, animated));
                if (segments.Count > 0)
                    await ProcessSegments(next is NavigationPage || next is FlyoutPage ? next : owner, segments, parameters, null, animated);
                return;
            }

            await ProcessSegments(next, segments, parameters, null, animated);
            var host = Application.Current?.MainPage ?? throw new NavigationException("No page to show a modal page over");
            await DoNavigate(current, next, SegmentParameters(segment, parameters), () => host.Navigation.PushModalAsync(next, animated));
        }

        private async Task PushOnto(NavigationPage navigationPage, string segment, Queue<string> segments, INavigationParameters parameters, bool animated)
        {
            var next = CreatePage(segment);
            var from = navigationPage.Navigation.NavigationStack.LastOrDefault();
            if (next is NavigationPage || next is FlyoutPage)
                await ProcessSegments(next, segments, parameters, null, animated);
            await DoNavigate(from, next, SegmentParameters(segment, parameters), () => navigationPage.PushAsync(next, animated));
            if (segments.Count > 0)
                await PushOnto(navigationPage, segments.Dequeue(), segments, parameters, animated);
        }

        private static async Task DoNavigate(Page from, Page to, INavigationParameters parameters, Func<Task> action)
        {
            if (from != null && !CanNavigate(from, parameters))
                throw new NavigationException("IConfirmNavigation returned false", from);
            await InitializePage(to, parameters);
            await action();
            NavigatedFrom(from, parameters);
            NavigatedTo(to, parameters);
        }

        // ---------------------------------------------------------------- back

        private async Task GoBackInternal(INavigationParameters parameters, bool? useModal, bool animated)
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                var popup = Page is PopupPage own && popups.Contains(own) ? own : popups[popups.Count - 1];
                lock (PoppingByService) PoppingByService.Add(popup);
                try
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, animated);
                }
                finally
                {
                    lock (PoppingByService) PoppingByService.Remove(popup);
                }
                AfterPopupRemoved(popup, parameters);
                return;
            }

            var current = Page ?? GetVisiblePage();
            var navPage = FindNavigationPage(current);
            if (useModal != true && navPage != null && navPage.Navigation.NavigationStack.Count > 1)
            {
                var leaving = navPage.CurrentPage;
                if (!CanNavigate(leaving, parameters)) throw new NavigationException("IConfirmNavigation returned false", leaving);
                lock (PoppingByService) PoppingByService.Add(leaving);
                try
                {
                    await navPage.PopAsync(animated);
                }
                finally
                {
                    lock (PoppingByService) PoppingByService.Remove(leaving);
                }
                NavigatedFrom(leaving, parameters);
                NavigatedTo(GetVisiblePage(), parameters);
                Destroy(leaving);
                return;
            }

            var host = Application.Current?.MainPage;
            var modals = host?.Navigation.ModalStack;
            if (useModal != false && modals != null && modals.Count > 0)
            {
                var leaving = modals[modals.Count - 1];
                var leavingShown = GetDeepestPage(leaving);
                if (!CanNavigate(leavingShown, parameters)) throw new NavigationException("IConfirmNavigation returned false", leavingShown);
                lock (PoppingByService) PoppingByService.Add(leaving);
                try
                {
                    await host.Navigation.PopModalAsync(animated);
                }
                finally
                {
                    lock (PoppingByService) PoppingByService.Remove(leaving);
                }
                NavigatedFrom(leavingShown, parameters);
                NavigatedTo(GetVisiblePage(), parameters);
                Destroy(leaving);
                return;
            }

            throw new NavigationException("There is no page to go back to", current);
        }

        private async Task GoBackToRootInternal(INavigationParameters parameters)
        {
            var current = Page ?? GetVisiblePage();
            var navPage = FindNavigationPage(current) ?? throw new NavigationException("GoBackToRootAsync needs a NavigationPage", current);
            var stack = navPage.Navigation.NavigationStack.ToList();
            if (stack.Count < 2) throw new NavigationException("Already at the root page", current);
            var leaving = stack[stack.Count - 1];
            if (!CanNavigate(leaving, parameters)) throw new NavigationException("IConfirmNavigation returned false", leaving);
            await navPage.PopToRootAsync();
            // Only the page that was on top hears OnNavigatedFrom here. Prism calls
            // OnNavigatedFrom on every page it pops off the stack before destroying it, then calls
            // OnNavigatedTo on the root.
            NavigatedFrom(leaving, parameters);
            NavigatedTo(GetDeepestPage(navPage), parameters);
            for (int i = stack.Count - 1; i >= 1; i--) Destroy(stack[i]);
        }

        private static void AfterPopupRemoved(PopupPage popup, INavigationParameters parameters)
        {
            var below = PopupNavigation.Instance.PopupStack;
            var target = below.Count > 0 ? below[below.Count - 1] : GetVisiblePage();
            NavigatedFrom(popup, parameters);
            NavigatedTo(target, parameters);
            Destroy(popup);
        }

        // A Prism-shown popup closed outside the service (background tap, back key) still ends its lifecycle.
        private static void AttachPopupHandler()
        {
            if (_popupHandlerAttached) return;
            _popupHandlerAttached = true;
            PopupNavigation.Instance.Popped += OnPopupPopped;
            if (Application.Current != null)
                Application.Current.ModalPopped += (s, e) => OnSystemGoBack(e.Modal, GetVisiblePage());
        }

        private static void OnPopupPopped(object sender, PopupNavigationEventArgs e)
        {
            lock (PoppingByService)
            {
                if (PoppingByService.Contains(e.Page)) return;
            }
            if (!PrismPopups.TryGetValue(e.Page, out _)) return;
            PrismPopups.Remove(e.Page);
            AfterPopupRemoved(e.Page, new NavigationParameters());
        }

        // ---------------------------------------------------------------- pages

        private static INavigationParameters SegmentParameters(string segment, INavigationParameters parameters)
        {
            int q = segment.IndexOf('?');
            var result = new NavigationParameters(q >= 0 ? segment.Substring(q + 1) : null);
            if (parameters != null)
                foreach (var pair in parameters) result.Add(pair.Key, pair.Value);
            return result;
        }

        private static Page CreatePage(string segment)
        {
            int q = segment.IndexOf('?');
            string name = q >= 0 ? segment.Substring(0, q) : segment;
            var type = PageNavigationRegistry.GetPageType(name)
                ?? throw new NavigationException($"No page is registered for navigation under the name '{name}'");
            var page = (Page)PageNavigationRegistry.PageFactory(type);
            if (!page.IsSet(ViewModelLocator.AutowireViewModelProperty))
                ViewModelLocator.SetAutowireViewModel(page, true);

            if (page is TabbedPage tabbed)
            {
                // As Prism configures a tabbed page: the tabs its XAML declares are autowired too.
                foreach (var tab in tabbed.Children.Where(c => !c.IsSet(ViewModelLocator.AutowireViewModelProperty)))
                    ViewModelLocator.SetAutowireViewModel(tab, true);
                var query = new NavigationParameters(q >= 0 ? segment.Substring(q + 1) : null);
                foreach (var pair in query.Where(p => p.Key == "createTab"))
                    tabbed.Children.Add(CreatePage(pair.Value?.ToString() ?? string.Empty));
                if (query.TryGetValue("selectedTab", out string selected))
                {
                    var selectedType = PageNavigationRegistry.GetPageType(selected);
                    var tab = tabbed.Children.FirstOrDefault(c => c.GetType() == selectedType
                        || (c is NavigationPage np && np.CurrentPage?.GetType() == selectedType));
                    if (tab != null) tabbed.CurrentPage = tab;
                }
                TrackActiveTab(tabbed);
            }
            if (page is NavigationPage nav)
                nav.Popped += (s, e) => OnSystemGoBack(e.Page, GetDeepestPage(nav));
            return page;
        }

        // A page the system's back button pops (not the service) still ends its lifecycle, and the
        // page below hears of it.
        private static void OnSystemGoBack(Page leaving, Page shown)
        {
            lock (PoppingByService)
            {
                if (PoppingByService.Contains(leaving)) return;
            }
            var parameters = new NavigationParameters();
            NavigatedFrom(GetDeepestPage(leaving), parameters);
            NavigatedTo(shown, parameters);
            Destroy(leaving);
        }

        private static void TrackActiveTab(TabbedPage tabbed)
        {
            Page active = tabbed.CurrentPage;
            SetActive(active, true);
            tabbed.CurrentPageChanged += (s, e) =>
            {
                SetActive(active, false);
                active = tabbed.CurrentPage;
                SetActive(active, true);
            };
        }

        private static void SetActive(Page page, bool value)
        {
            if (page is NavigationPage np) page = np.CurrentPage;
            if (page != null) InvokeOnViewAndViewModel<IActiveAware>(page, a => a.IsActive = value);
        }

        /// <summary>The page on screen under any popups: top modal or main page, down through Flyout Detail, NavigationPage and TabbedPage.</summary>
        public static Page GetVisiblePage()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return null;
            var modals = main.Navigation.ModalStack;
            return GetDeepestPage(modals.Count > 0 ? modals[modals.Count - 1] : main);
        }

        private static Page GetDeepestPage(Page page)
        {
            while (true)
            {
                Page child = null;
                if (page is FlyoutPage flyout) child = flyout.Detail;
                else if (page is NavigationPage nav) child = nav.CurrentPage;
                else if (page is TabbedPage tabbed) child = tabbed.CurrentPage;
                if (child == null) return page;
                page = child;
            }
        }

        private static NavigationPage FindNavigationPage(Page page)
        {
            if (page is NavigationPage self) return self;
            for (Element e = page?.Parent; e != null; e = e.Parent)
                if (e is NavigationPage np) return np;
            return null;
        }

        // ---------------------------------------------------------------- lifecycle

        private static void InvokeOnViewAndViewModel<T>(Page page, Action<T> action) where T : class
        {
            if (page == null) return;
            if (page is T view) action(view);
            var vm = OwnViewModel(page);
            if (vm is T model && !ReferenceEquals(vm, page)) action(model);
        }

        private static async Task InvokeOnViewAndViewModelAsync<T>(Page page, Func<T, Task> action) where T : class
        {
            if (page == null) return;
            if (page is T view) await action(view);
            var vm = OwnViewModel(page);
            if (vm is T model && !ReferenceEquals(vm, page)) await action(model);
        }

        // A binding context inherited from the parent page belongs to the parent, not to this page.
        private static object OwnViewModel(Page page)
        {
            return page.IsSet(BindableObject.BindingContextProperty) ? page.BindingContext : null;
        }

        private static IEnumerable<Page> TabTargets(Page page)
        {
            if (!(page is TabbedPage tabbed)) yield break;
            foreach (var child in tabbed.Children)
                yield return child is NavigationPage np ? np.CurrentPage : child;
        }

        private static Page SelectedTab(Page page)
        {
            if (!(page is TabbedPage tabbed) || tabbed.CurrentPage == null) return null;
            var tab = tabbed.CurrentPage is NavigationPage np ? np.CurrentPage : tabbed.CurrentPage;
            return ReferenceEquals(tab?.BindingContext, tabbed.BindingContext) ? null : tab;
        }

        /// <summary>
        /// This stub asks only IConfirmNavigation. Prism's navigation service also awaits
        /// IConfirmNavigationAsync.CanNavigateAsync on the page and on its view model, which this
        /// stub never consults.
        /// </summary>
        private static bool CanNavigate(Page page, INavigationParameters parameters)
        {
            bool allowed = true;
            InvokeOnViewAndViewModel<IConfirmNavigation>(page, c => allowed &= c.CanNavigate(parameters));
            return allowed;
        }

        private static async Task InitializePage(Page page, INavigationParameters parameters)
        {
            await InitializeOne(page, parameters);
            foreach (var tab in TabTargets(page).ToList())
                await InitializeOne(tab, parameters);
        }

        private static async Task InitializeOne(Page page, INavigationParameters parameters)
        {
            // Prism also applies IAutoInitialize here, copying matching navigation parameters onto
            // properties of the page or its view model. This stub does not.
            InvokeOnViewAndViewModel<IInitialize>(page, i => i.Initialize(parameters));
            await InvokeOnViewAndViewModelAsync<IInitializeAsync>(page, i => i.InitializeAsync(parameters));
        }

        private static void NavigatedTo(Page page, INavigationParameters parameters)
        {
            InvokeOnViewAndViewModel<INavigatedAware>(page, n => n.OnNavigatedTo(parameters));
            InvokeOnViewAndViewModel<INavigatedAware>(SelectedTab(page), n => n.OnNavigatedTo(parameters));
        }

        private static void NavigatedFrom(Page page, INavigationParameters parameters)
        {
            InvokeOnViewAndViewModel<INavigatedAware>(page, n => n.OnNavigatedFrom(parameters));
            InvokeOnViewAndViewModel<INavigatedAware>(SelectedTab(page), n => n.OnNavigatedFrom(parameters));
        }

        /// <summary>Calls IDestructible.Destroy on a removed page, everything it holds, and their view models.</summary>
        private static void Destroy(Page page)
        {
            if (page == null) return;
            if (page is FlyoutPage flyout)
            {
                Destroy(flyout.Detail);
                Destroy(flyout.Flyout);
            }
            else if (page is NavigationPage nav)
            {
                foreach (var child in nav.Navigation.NavigationStack.Reverse().ToList()) Destroy(child);
            }
            else if (page is TabbedPage tabbed)
            {
                foreach (var child in tabbed.Children.ToList()) Destroy(child);
            }
            // After calling Destroy, Prism also clears the page's Behaviors and sets its
            // BindingContext to null. This stub leaves both in place.
            InvokeOnViewAndViewModel<IDestructible>(page, d => d.Destroy());
        }
    }
}
