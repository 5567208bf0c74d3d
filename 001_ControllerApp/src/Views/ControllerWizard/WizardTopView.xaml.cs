using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.ControllerWizard
{
    /// <summary>
    /// A wizard step's header: InnerContent (the step's picture) above the Text, with a separator
    /// at the bottom. Pages name it HeaderView, so WizardPageBase can pad it below the top inset.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardTopView : Grid
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(WizardTopView), null);

        public static readonly BindableProperty InnerContentProperty =
            BindableProperty.Create(nameof(InnerContent), typeof(View), typeof(WizardTopView),
                propertyChanged: InnerContentPropertyChanged);

        public WizardTopView()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public View InnerContent
        {
            get => (View)GetValue(InnerContentProperty);
            set => SetValue(InnerContentProperty, value);
        }

        /// <summary>
        /// The old view leaves the first row before the new one goes in.
        /// </summary>
        private static void InnerContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var topView = (WizardTopView)bindable;

            if (oldValue is View oldContent)
                topView.Children.Remove(oldContent);

            if (newValue is View newContent)
                topView.Children.Add(newContent, 0, 0);
        }
    }
}
