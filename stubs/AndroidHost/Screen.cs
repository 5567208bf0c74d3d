// Stand-in for Android (the phone's screen): reads what Xamarin.Forms has on top and lists it as numbered lines, each with what a touch on it does (images as plain lines with their file names).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace AndroidHost
{
    // One numbered thing on the screen and the gestures it takes.
    public sealed class ScreenItem
    {
        public string Kind, Text;
        public Element Element;
        public Action Tap, Enter, Toggle;
        public Action<string> Type, Pick;
    }

    internal sealed class ScreenReader
    {
        private static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> Rows = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        private readonly StringBuilder _text = new StringBuilder();
        public readonly List<ScreenItem> Items = new List<ScreenItem>();

        public string Text => _text.ToString();

        // Every page that is currently shown or stacked under what is shown.
        public static IEnumerable<Page> Pages()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return Enumerable.Empty<Page>();
            var roots = new[] { main }.Concat(main.Navigation.ModalStack).Concat(PopupNavigation.Instance.PopupStack);
            return roots.SelectMany(p => p.Descendants().OfType<Page>().Prepend(p));
        }

        public static Page Top()
        {
            var main = Application.Current?.MainPage;
            return PopupNavigation.Instance.PopupStack.LastOrDefault() ?? main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        // The page containers (MasterDetailPage is a FlyoutPage) from the top page down to the leaf content page (the menu when it is open).
        public static List<Page> Chain(Page page)
        {
            var chain = new List<Page>();
            while (page != null)
            {
                chain.Add(page);
                page = page switch
                {
                    FlyoutPage f => f.IsPresented ? f.Flyout : f.Detail,
                    NavigationPage n => n.CurrentPage,
                    TabbedPage t => t.CurrentPage,
                    _ => null,
                };
            }
            return chain;
        }

        public void Render(IEnumerable<string> notices)
        {
            foreach (var notice in notices) Line(notice);
            var top = Top();
            if (top == null) { Line("== (no page) =="); return; }
            var chain = Chain(top);
            var leaf = chain[chain.Count - 1];
            var kind = chain.Any(p => p is FlyoutPage f && f.IsPresented) ? "menu" : top is Rg.Plugins.Popup.Pages.PopupPage ? "popup" : top != Application.Current.MainPage ? "modal" : "page";
            var title = chain.LastOrDefault(p => !string.IsNullOrEmpty(p.Title))?.Title;
            Line($"== {kind}:{(title == null ? "" : " " + title)} [{leaf.GetType().Name}]{(leaf.IsBusy ? " (busy)" : "")} ==");
            foreach (var tabs in chain.OfType<TabbedPage>())
                foreach (var tab in tabs.Children)
                    Add("tab", (tab.Title ?? tab.GetType().Name) + (tab == tabs.CurrentPage ? " *" : ""), tab, tap: () => tabs.CurrentPage = tab);
            foreach (var item in chain.Where(p => !(p is NavigationPage)).SelectMany(p => p.ToolbarItems).Distinct().Where(Visible))
                Add("toolbar", Named(item.Text, item.IconImageSource), item, tap: () => ((IMenuItemController)item).Activate());
            Walk(leaf, 0);
        }

        private void Line(string text) => _text.AppendLine(text);

        private ScreenItem Add(string kind, string text, Element element, int depth = 0, Action tap = null)
        {
            var item = new ScreenItem { Kind = kind, Text = text, Element = element, Tap = tap };
            Items.Add(item);
            var disabled = element is VisualElement ve && !ve.IsEnabled || element is MenuItem mi && !mi.IsEnabled;
            Line($"{new string(' ', depth * 2)}[{Items.Count}] {kind}: {text}{(disabled ? " (disabled)" : "")}");
            return item;
        }

        private static bool Visible(Element e) => e switch
        {
            VisualElement ve => ve.IsVisible,
            // The app's BindableToolbarItem hides itself through its own IsVisible.
            _ => e.GetType().GetProperty("IsVisible")?.GetValue(e) as bool? ?? true,
        };

        private void Walk(Element e, int depth, bool interactiveOnly = false)
        {
            if (e == null || !Visible(e) || e is Page && !(e is ContentPage) || Describe(e, depth, interactiveOnly)) return;
            foreach (var child in Children(e)) Walk(child, depth, interactiveOnly);
        }

        private static IEnumerable<Element> Children(Element e) => e switch
        {
            ListView _ => Array.Empty<Element>(),
            ItemsView _ => Array.Empty<Element>(),
            ViewCell vc => new Element[] { vc.View },
            _ => ((IElementController)e).LogicalChildren.ToArray(),
        };

        // Lists one element; true when its content is covered by that line.
        private bool Describe(Element e, int depth, bool interactiveOnly)
        {
            switch (e)
            {
                case Label l:
                    var text = l.FormattedText?.ToString() ?? l.Text;
                    if (!interactiveOnly && !string.IsNullOrWhiteSpace(text) && !HasTap(l)) Add("label", text, l, depth);
                    if (HasTap(l)) Add("tap", text, l, depth, () => Tapped(l));
                    return true;
                case Entry en: Input("entry" + (en.IsPassword ? " (password)" : ""), en, depth, () => ((IEntryController)en).SendCompleted()); return true;
                case Editor ed: Input("editor", ed, depth, () => ((IEditorController)ed).SendCompleted()); return true;
                case SearchBar sb: Input("search", sb, depth, () => ((ISearchBarController)sb).OnSearchButtonPressed()); return true;
                case Button b: Add("button", Named(b.Text, b.ImageSource), b, depth, () => Press(b)); return true;
                case ImageButton ib: Add("image button", Named(null, ib.Source), ib, depth, () => Press(ib)); return true;
                // A plain image (a CachedImage too) takes no gesture: a line with its file name, unnumbered, in rows too.
                case Image im when !HasTap(im):
                    if (Named(null, im.Source) is { Length: > 0 } file) Line($"{new string(' ', depth * 2)}image: {file}");
                    return true;
                case Switch sw: Add("switch", sw.IsToggled ? "on" : "off", sw, depth).Toggle = () => sw.IsToggled = !sw.IsToggled; return true;
                case CheckBox cb: Add("checkbox", cb.IsChecked ? "on" : "off", cb, depth).Toggle = () => cb.IsChecked = !cb.IsChecked; return true;
                case RadioButton rb:
                    var radio = Add("radio", (rb.IsChecked ? "(x) " : "( ) ") + (rb.Content?.ToString() ?? ""), rb, depth, () => rb.IsChecked = true);
                    radio.Toggle = radio.Tap;
                    return true;
                case Picker pk:
                    Add("picker", $"{pk.Title} = {(pk.SelectedIndex >= 0 && pk.SelectedIndex < pk.Items.Count ? pk.Items[pk.SelectedIndex] : "")} [{string.Join(" | ", pk.Items)}]", pk, depth).Pick = v => pk.SelectedIndex = Choose(pk.Items, v);
                    return true;
                case DatePicker dp: Add("date", dp.Date.ToString("yyyy-MM-dd"), dp, depth).Pick = v => dp.Date = DateTime.Parse(v, Inv); return true;
                case TimePicker tp: Add("time", tp.Time.ToString(@"hh\:mm"), tp, depth).Pick = v => tp.Time = TimeSpan.Parse(v, Inv); return true;
                case Slider sl: Add("slider", $"{sl.Value} ({sl.Minimum}..{sl.Maximum})", sl, depth).Pick = v => sl.Value = double.Parse(v, Inv); return true;
                case ProgressBar pb: if (!interactiveOnly) Add("progress", $"{pb.Progress:P0}", pb, depth); return true;
                case RefreshView rv: Add("refresh", rv.IsRefreshing ? "refreshing" : "pull to refresh", rv, depth, () => rv.IsRefreshing = true); return false;
                case ListView lv: ListRows(lv, depth); return true;
                case ItemsView iv: ItemRows(iv, depth); return true;
            }
            if (e is View v && CheckProperty(v) is BindableProperty check)
            {
                var textProperty = BindableField(v, "TextProperty");
                var label = textProperty == null ? "" : " " + v.GetValue(textProperty);
                var item = Add("check", ((bool)v.GetValue(check) ? "on" : "off") + label, v, depth, HasTap(v) ? () => Tapped(v) : (Action)null);
                item.Toggle = () => v.SetValue(check, !(bool)v.GetValue(check));
                return true;
            }
            if (e is View tile && HasTap(tile))
            {
                var texts = Texts(tile).ToList();
                Add("tap", texts.Count > 0 ? string.Join(" | ", texts) : tile is Image img ? Named(null, img.Source) : tile.GetType().Name, tile, depth, () => Tapped(tile));
                // Interactive things inside a tapped area stay reachable; its plain text is already on its line.
                foreach (var child in Children(tile)) Walk(child, depth + 1, true);
                return true;
            }
            return false;
        }

        private void Input(string kind, InputView input, int depth, Action enter)
        {
            var item = Add(kind, string.IsNullOrEmpty(input.Text) ? $"<{input.Placeholder}>" : input.Text, input, depth);
            item.Type = value => input.Text = value;
            item.Enter = enter;
        }

        private void ListRows(ListView lv, int depth)
        {
            if (lv.IsPullToRefreshEnabled && lv.RefreshCommand != null) Add("refresh", lv.IsRefreshing ? "refreshing" : "pull to refresh", lv, depth, lv.BeginRefresh);
            if (lv.Header is View header) Walk(header, depth);
            // The list's own cells, made from its template with their items as binding contexts (no grouping in this app).
            var cells = (IList)((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = (Cell)cells[i];
                var index = i;
                var view = (cell as ViewCell)?.View;
                if (view != null && !view.IsVisible) continue;
                var text = cell is TextCell tc ? tc.Text : string.Join(" | ", Texts(view));
                Add("row", text, cell, depth, () => lv.NotifyRowTapped(index, cell));
                if (view != null) Walk(view, depth + 1, true);
            }
            if (lv.Footer is View footer) Walk(footer, depth);
        }

        private void ItemRows(ItemsView iv, int depth)
        {
            // As Forms' renderers do, the header and footer join the list, so they take its binding context.
            if (iv is StructuredItemsView siv && siv.Header is View header) Walk(Adopt(iv, header), depth);
            // Rows are kept by the item itself: an item's own equality may change while it is edited.
            var views = Rows.GetValue(iv, _ => new Dictionary<object, View>(ReferenceEqualityComparer.Instance));
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var item in iv.ItemsSource ?? Array.Empty<object>()) ItemRow(iv, views, seen, item, depth);
            foreach (var gone in views.Keys.Where(k => !seen.Contains(k)).ToList())
            {
                iv.RemoveLogicalChild(views[gone]);
                views.Remove(gone);
            }
            if (seen.Count == 0 && iv.EmptyView is View empty) Walk(empty, depth);
            else if (seen.Count == 0 && iv.EmptyView != null) Add("label", iv.EmptyView.ToString(), iv, depth);
            if (iv is StructuredItemsView footerView && footerView.Footer is View footer) Walk(Adopt(iv, footer), depth);
        }

        private static View Adopt(ItemsView iv, View view)
        {
            if (view.Parent != iv) iv.AddLogicalChild(view);
            return view;
        }

        private void ItemRow(ItemsView iv, Dictionary<object, View> views, HashSet<object> seen, object item, int depth)
        {
            var view = Row(iv, views, seen, item);
            var texts = view == null ? new List<string> { item?.ToString() } : Texts(view).ToList();
            var selectable = iv as SelectableItemsView;
            var selected = selectable != null && Equals(selectable.SelectedItem, item);
            Add("row", string.Join(" | ", texts) + (selected ? " *" : ""), view ?? (Element)iv, depth, () =>
            {
                if (selectable?.SelectionMode == SelectionMode.Single) selectable.SelectedItem = item;
                else if (view != null && HasTap(view)) Tapped(view);
            });
            if (view != null)
            {
                // The row's line covers its texts and its own tap; what else inside it reacts is listed under it.
                if (HasTap(view) && selectable?.SelectionMode > SelectionMode.None) Add("tap", string.Join(" | ", texts), view, depth + 1, () => Tapped(view));
                foreach (var child in Children(view)) Walk(child, depth + 1, true);
            }
        }

        // The row's view from its template, kept while its item stays, with the item as its binding context.
        private static View Row(ItemsView iv, Dictionary<object, View> views, HashSet<object> seen, object item)
        {
            var template = iv.ItemTemplate;
            if (item == null || template == null) return null;
            seen.Add(item);
            if (views.TryGetValue(item, out var view)) return view;
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, iv);
            view = template?.CreateContent() as View;
            if (view == null) return null;
            view.BindingContext = item;
            iv.AddLogicalChild(view);
            views[item] = view;
            return view;
        }

        // The visible texts inside a view, in tree order.
        private static IEnumerable<string> Texts(Element e)
        {
            if (e == null || !Visible(e)) yield break;
            string own = e switch
            {
                Label l => l.FormattedText?.ToString() ?? l.Text,
                Button b => b.Text,
                InputView i => i.Text,
                _ => null,
            };
            if (own == null && e is View v && !(e is Layout) && BindableField(v, "TextProperty") is BindableProperty tp)
                own = v.GetValue(tp) as string;
            if (!string.IsNullOrWhiteSpace(own)) { yield return own.Trim(); yield break; }
            foreach (var child in Children(e))
                foreach (var t in Texts(child)) yield return t;
        }

        private static bool HasTap(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private static void Tapped(View v)
        {
            foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v);
        }

        private static void Press(IButtonController button)
        {
            button.SendPressed();
            button.SendReleased();
            button.SendClicked();
        }

        // The app's own check views (radio buttons, check boxes) carry a bindable Checked or IsChecked.
        private static BindableProperty CheckProperty(View v)
        {
            var p = BindableField(v, "CheckedProperty") ?? BindableField(v, "IsCheckedProperty");
            return p != null && p.ReturnType == typeof(bool) ? p : null;
        }

        private static BindableProperty BindableField(BindableObject o, string name) =>
            o.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;

        private static string Named(string text, ImageSource image) => !string.IsNullOrWhiteSpace(text) ? text : image switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            null => "",
            _ => image.GetType().Name,
        };

        // An item by its text, its number from 1, or a part of its text.
        private static int Choose(IList<string> items, string value)
        {
            for (var i = 0; i < items.Count; i++) if (string.Equals(items[i], value, StringComparison.OrdinalIgnoreCase)) return i;
            if (int.TryParse(value, out var n) && n >= 1 && n <= items.Count) return n - 1;
            for (var i = 0; i < items.Count; i++) if (items[i]?.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0) return i;
            throw new ArgumentException($"no item '{value}'");
        }
    }
}
