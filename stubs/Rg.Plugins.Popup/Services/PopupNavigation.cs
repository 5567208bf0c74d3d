// Stand-in for Rg.Plugins.Popup (not served here): the process-wide popup stack; pushes and removes popups and raises their lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static IPopupNavigation _instance;

        public static IPopupNavigation Instance => _instance ?? (_instance = new PopupNavigationImpl());

        public static void SetInstance(IPopupNavigation instance) => _instance = instance;
    }

    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();
        private readonly object _lock = new object();

        public event EventHandler<PopupNavigationEventArgs> Pushing;
        public event EventHandler<PopupNavigationEventArgs> Pushed;
        public event EventHandler<PopupNavigationEventArgs> Popping;
        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_lock) return _stack.ToList(); }
        }

        /// <summary>
        /// Completes synchronously and never animates: animate only travels in the event args, and
        /// the animation hooks run back to back. The Rg.Plugins.Popup service instead awaits the
        /// platform add and the page's appearing animation.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null) return Task.FromException(new ArgumentNullException(nameof(page)));
            lock (_lock)
            {
                if (_stack.Contains(page))
                    return Task.FromException(new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again"));
            }
            Pushing?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            lock (_lock) _stack.Add(page);
            // The popup lives over the application like a modal page: it inherits its resources.
            if (page.Parent == null && Application.Current != null)
                page.Parent = Application.Current;
            page.SendAppearingAnimationBegin();
            page.SendAppearing();
            page.SendAppearingAnimationEnd();
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage top;
            lock (_lock) top = _stack.LastOrDefault();
            if (top == null) return Task.FromException(new IndexOutOfRangeException("No Page in PopupStack"));
            return RemovePageAsync(top, animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            List<PopupPage> pages;
            lock (_lock) pages = _stack.ToList();
            if (pages.Count == 0) throw new IndexOutOfRangeException("No Page in PopupStack");
            for (int i = pages.Count - 1; i >= 0; i--)
                await RemovePageAsync(pages[i], animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null) return Task.FromException(new ArgumentNullException(nameof(page)));
            lock (_lock)
            {
                if (!_stack.Contains(page))
                    return Task.FromException(new InvalidOperationException("The page has not been pushed yet or has been removed already"));
            }
            Popping?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            page.SendDisappearingAnimationBegin();
            page.SendDisappearing();
            lock (_lock) _stack.Remove(page);
            page.SendDisappearingAnimationEnd();
            if (Application.Current != null && page.Parent == Application.Current)
                page.Parent = null;
            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            return Task.CompletedTask;
        }
    }
}
