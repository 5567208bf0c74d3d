/*
 * Shows a placeholder view instead of its real content whenever the bound NullObject is null or an
 * empty list. The real content is remembered in a field each time Content is set to something
 * other than the placeholder. Both the NullObject callback and the Content change handler switch
 * between that remembered view and Placeholder.
 */
using System.Collections;
using System.Reflection;
using Xamarin.Forms;

namespace ControllerApp.Controls
{
    public class PlaceholderView : ContentView
    {
        /// <summary>
        /// Last non-null Content that was not the placeholder; it is what comes back when
        /// NullObject gains a value.
        /// </summary>
        private View _content;
        
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            nameof(Placeholder),
            typeof(View),
            typeof(PlaceholderView));

        public static readonly BindableProperty NullObjectProperty = BindableProperty.Create(
            nameof(NullObject),
            typeof(object),
            typeof(PlaceholderView),
            propertyChanged: NullObjectPropertyChanged);

        private static void NullObjectPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is PlaceholderView view)
            {
                try
                {
                    if (newValue is IList list)
                        view.Content = list.Count == 0 ? view.Placeholder : view._content;
                    else
                        view.Content = newValue == null ? view.Placeholder : view._content;
                }
                catch (TargetInvocationException)
                {
                    // ignored
                }
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            
            // Setting Content here raises this handler again, and the reference checks stop that
            // second pass. For example, content A set while NullObject is null is stored, then
            // replaced by Placeholder, and the rerun finds nothing to change.
            if (propertyName == ContentProperty.PropertyName)
            {
                if (!ReferenceEquals(Content, Placeholder) && Content != null && !ReferenceEquals(_content, Content))
                    _content = Content;

                // An empty list assigned to NullObject counts the same as null, as in the
                // property-changed callback.
                if (NullObject == null || (NullObject is IList list && list.Count == 0))
                {
                    if (!ReferenceEquals(Content, Placeholder))
                        Content = Placeholder;
                }
                else if (!ReferenceEquals(Content, _content))
                    Content = _content;
            }
        }

        public object NullObject
        {
            get => GetValue(NullObjectProperty);
            set => SetValue(NullObjectProperty, value);
        }

        public View Placeholder
        {
            get => (View) GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }
    }
}
