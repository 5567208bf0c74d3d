/*
 * Provides a reusable wizard footer as a Grid whose layout comes from compiled XAML, exposing left
 * and right text, visibility flags and commands as bindable properties. Each CLR property only
 * reads and writes its BindableProperty through GetValue and SetValue, so values set in XAML,
 * through bindings or in code all go to the same store.
 */
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.ControllerWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardBottomView : Grid
    {

        #region Bindable Properties

        /// <summary>
        /// Both text properties default to null until a page sets or binds them.
        /// </summary>
        public static readonly BindableProperty RightTextProperty =
           BindableProperty.Create(nameof(RightText), typeof(string), typeof(WizardBottomView), null);

        public static readonly BindableProperty LeftTextProperty =
            BindableProperty.Create(nameof(LeftText), typeof(string), typeof(WizardBottomView), null);

        /// <summary>
        /// Visibility defaults to true on both sides, so a page only needs to set a flag when it
        /// wants false.
        /// </summary>
        public static readonly BindableProperty IsLeftVisibleProperty =
            BindableProperty.Create(nameof(IsLeftVisible), typeof(bool), typeof(WizardBottomView), true);

        public static readonly BindableProperty IsRightVisibleProperty =
            BindableProperty.Create(nameof(IsRightVisible), typeof(bool), typeof(WizardBottomView), true);

        /// <summary>
        /// No default value is passed, so both commands start as null until assigned.
        /// </summary>
        public static readonly BindableProperty LeftCommandProperty =
             BindableProperty.Create(nameof(LeftCommand),
                                     typeof(ICommand),
                                     typeof(WizardBottomView));

        public static readonly BindableProperty RightCommandProperty =
            BindableProperty.Create(nameof(RightCommand),
                                    typeof(ICommand),
                                    typeof(WizardBottomView));

        #endregion

        #region Constructors

        public WizardBottomView()
        {
            // Builds the child layout from the compiled XAML that belongs to this partial class.
            InitializeComponent();
        }

        #endregion

        #region Properties

        public string RightText
        {
            // The cast matches the string type registered for RightTextProperty; every other
            // getter follows the same pattern with its own registered type.
            get => (string)GetValue(RightTextProperty);
            set => SetValue(RightTextProperty, value);
        }

        public string LeftText
        {
            get => (string)GetValue(LeftTextProperty);
            set => SetValue(LeftTextProperty, value);
        }

        public bool IsLeftVisible
        {
            get => (bool)GetValue(IsLeftVisibleProperty);
            set => SetValue(IsLeftVisibleProperty, value);
        }

        public bool IsRightVisible
        {
            get => (bool)GetValue(IsRightVisibleProperty);
            set => SetValue(IsRightVisibleProperty, value);
        }

        public ICommand LeftCommand
        {
            get => (ICommand)GetValue(LeftCommandProperty);
            set => SetValue(LeftCommandProperty, value);
        }

        public ICommand RightCommand
        {
            get => (ICommand)GetValue(RightCommandProperty);
            set => SetValue(RightCommandProperty, value);
        }

        #endregion

    }
}
