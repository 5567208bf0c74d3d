/*
 * Code-behind for a page that exposes an ItemTemplate bindable property, so markup or callers can
 * choose how each item is drawn.
 */
using ControllerApp.Views.Cells;
using Xamarin.Forms;

namespace ControllerApp.Views
{
    public partial class TypePage : ContentPage
    {
        /// <summary>
        /// When nothing sets the template, it defaults to a DataTemplate that builds a KeyTypeCell
        /// for each item.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(
                "ItemTemplate",
                typeof(DataTemplate),
                typeof(TypePage),
                new DataTemplate(typeof(KeyTypeCell)));

        public TypePage()
        {
            InitializeComponent();
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }
}
