// Stand-in for Xamarin.Forms.Platform.Android (not served here): renderers (an exported one, or a default stand-in native view) for the elements of each page shown, with their effects attached.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AListView = Android.Widget.ListView;
using ASearchView = Android.Widget.SearchView;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The interface here declares only the element, the native view and SetElement. Xamarin.Forms'
    /// IVisualElementRenderer also declares a Tracker, GetDesiredSize, UpdateLayout, SetLabelFor
    /// and the ElementChanged and ElementPropertyChanged events, so renderer code that uses those
    /// members has nothing to call in this stub.
    /// </summary>
    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView>
    {
    }

    public static class Platform
    {
        private static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        private static readonly BindableProperty WatchedProperty =
            BindableProperty.CreateAttached("RendererWatched", typeof(bool), typeof(Platform), false);

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue(RendererProperty, value);

        // Renderers for the element and everything below it (used for pages shown outside the application's tree, like popups).
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            Realize(element, context);
            return GetRenderer(element);
        }

        // Follows the application's pages: the main page, everything added below it, modal pages; removed ones release their renderers.
        internal static void Attach(Application application, Context context)
        {
            application.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                    Release(application.MainPage);
            };
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                    Realize(application.MainPage, context);
            };
            application.DescendantAdded += (s, e) => Realize(e.Element, context);
            application.DescendantRemoved += (s, e) => Release(e.Element);
            application.ModalPushed += (s, e) => Realize(e.Modal, context);
            application.ModalPopped += (s, e) => Release(e.Modal);
            if (application.MainPage != null)
                Realize(application.MainPage, context);
        }

        private static void Realize(Element root, Context context)
        {
            foreach (var element in new[] { root }.Concat(root.Descendants()).ToList())
            {
                if (element is VisualElement visual && GetRenderer(visual) == null)
                {
                    var type = Registrar.Registered.GetHandlerType(visual.GetType());
                    var renderer = type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type)
                        ? (IVisualElementRenderer)Activator.CreateInstance(type, context)
                        : new DefaultRenderer(context);
                    SetRenderer(visual, renderer);
                    renderer.SetElement(visual);
                    // A page now on the platform runs its pending alerts and can be measured.
                    visual.IsPlatformEnabled = true;
                }
                // Cells are not in the logical tree: a table's are realized with it, a list's as it creates them, and all of them after a reset (a new source).
                if (element is TableView table)
                {
                    foreach (var cell in table.Root.SelectMany(section => section))
                        Realize(cell, context);
                }
                if (element is ListView list && !(bool)list.GetValue(WatchedProperty))
                {
                    list.SetValue(WatchedProperty, true);
                    var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    foreach (var cell in items.ToList())
                        Realize(cell, context);
                    ((INotifyCollectionChanged)items).CollectionChanged += (s, e) =>
                    {
                        foreach (var cell in e.NewItems?.OfType<Cell>().ToList() ?? items.ToList())
                            Realize(cell, context);
                    };
                }
            }
        }

        private static void Release(Element root)
        {
            foreach (var element in new[] { root }.Concat(root.Descendants()).OfType<VisualElement>().ToList())
                GetRenderer(element)?.Dispose();
        }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        // The native control effects get as Control (null for containers).
        protected virtual AView NativeControl => null;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnPropertyChanged;
                oldElement.EffectControlProvider = null;
            }
            Element = (TElement)element;
            // This stub's OnElementChanged only calls the virtual method and raises no event.
            // Xamarin.Forms' VisualElementRenderer also raises its public ElementChanged event
            // here, so handlers subscribed from outside the renderer never run in this stub.
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
            if (Element != null)
            {
                Element.PropertyChanged += OnPropertyChanged;
                Element.EffectControlProvider = this;
                UpdateLayout();
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.XProperty.PropertyName || e.PropertyName == VisualElement.YProperty.PropertyName ||
                e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
                UpdateLayout();
            else if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
                Visibility = Element.IsVisible ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
            else if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
                Enabled = Element.IsEnabled;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(NativeControl);
            }
        }

        // The element's bounds (device-independent units) become the native view's, in pixels.
        private void UpdateLayout()
        {
            if (Element.Width < 0 || Element.Height < 0) return;
            var density = Device.Info?.ScalingFactor ?? 1;
            int Px(double value) => (int)Math.Round(value * density);
            Layout(Px(Element.X), Px(Element.Y), Px(Element.X + Element.Width), Px(Element.Y + Element.Height));
            NativeControl?.Layout(0, 0, Width, Height);
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches the element's effects, then releases the renderers below it, as the element leaves the screen.
            if (disposing && Element != null)
            {
                var element = Element;
                element.PropertyChanged -= OnPropertyChanged;
                element.EffectControlProvider = null;
                if (Platform.GetRenderer(element) == this)
                {
                    Platform.SetRenderer(element, null);
                    element.IsPlatformEnabled = false;
                }
                foreach (var child in element.Descendants().OfType<VisualElement>().ToList())
                    Platform.GetRenderer(child)?.Dispose();
                NativeControl?.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    // The stand-in native view of an element no exported renderer claims: the Android widget Forms would use, mirroring the element.
    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        private AView _control;

        public DefaultRenderer(Context context) : base(context)
        {
        }

        protected override AView NativeControl => _control;

        protected override void OnElementChanged(ElementChangedEventArgs<VisualElement> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (_control != null) RemoveView(_control);
            _control = Create(e.NewElement);
            if (_control == null) return;
            AddView(_control);
            if (_control is CompoundButton compound)
                compound.CheckedChange += (s, args) =>
                {
                    // From the renderer, as Forms' own renderers do: a plain set would drop the element's one-way binding.
                    if (Element is Switch) ((IElementController)Element).SetValueFromRenderer(Switch.IsToggledProperty, args.IsChecked);
                    else if (Element is CheckBox) ((IElementController)Element).SetValueFromRenderer(CheckBox.IsCheckedProperty, args.IsChecked);
                };
            Mirror();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            Mirror();
        }

        private AView Create(VisualElement element)
        {
            switch (element)
            {
                case Entry _:
                case Editor _:
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    return new EditText(Context);
                case Button _: return new AppCompatButton(Context);
                case Label _: return new TextView(Context);
                case Switch _: return new SwitchCompat(Context);
                case CheckBox _: return new AppCompatCheckBox(Context);
                case SearchBar _: return new ASearchView(Context);
                case ListView _:
                case TableView _:
                    return new AListView(Context);
                case Image _: return new ImageView(Context);
                default: return null;
            }
        }

        private void Mirror()
        {
            switch (Element)
            {
                case Entry entry: SetText(entry.Text, entry.Placeholder); break;
                case Editor editor: SetText(editor.Text, editor.Placeholder); break;
                case Picker picker: SetText(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null, picker.Title); break;
                case DatePicker date: SetText(date.Date.ToString(date.Format), null); break;
                case TimePicker time: SetText(DateTime.Today.Add(time.Time).ToString(time.Format), null); break;
                case Button button: SetText(button.Text, null); break;
                case Label label: SetText(label.Text, null); break;
                case Switch sw: ((CompoundButton)_control).Checked = sw.IsToggled; break;
                case CheckBox box: ((CompoundButton)_control).Checked = box.IsChecked; break;
                case SearchBar search: ((ASearchView)_control).SetQuery(search.Text, false); break;
            }
        }

        private void SetText(string text, string hint)
        {
            var view = (TextView)_control;
            view.Text = text ?? string.Empty;
            view.Hint = hint;
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public abstract class ViewRenderer<TElement, TNativeView> : VisualElementRenderer<TElement> where TElement : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected override AView NativeControl => Control;

        /// <summary>
        /// Here the native control is only swapped in as the renderer's child view. Xamarin.Forms'
        /// SetNativeControl also hooks the control's focus changes and applies the element's
        /// enabled state and flow direction to it.
        /// </summary>
        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            if (control != null) AddView(control);
        }
    }
}
