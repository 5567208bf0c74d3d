/*
 * Builds the detail page in code. An event section of three rows comes first. A key-user section
 * follows, and its label and grid bind visibility to User, so both hide when User is null. Rows
 * come from CreateDetailRow, and shared styles from application resources.
 */
using ControllerApp.Controls;
using ControllerApp.Converters.Reports;
using ControllerApp.Helpers;
using ControllerApp.Resources;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Prism.Mvvm;
using Xamarin.Forms;
using XamBasePacket.Converters;

namespace ControllerApp.Views.Reports
{
    public partial class KeyUserInfoPage
    {
        private void InitializeComponent()
        {
            var pageResources = new ResourceDictionary();
            Resources = pageResources;
            var reportEventToTextConverter = new ReportEventToTextConverter();
            pageResources.Add("ReportEventToTextConverter", reportEventToTextConverter);
            var nullToFalseConverter = new NullToBoolConverter { WhenNull = false };
            pageResources.Add("NullToFalseConverter", nullToFalseConverter);

            var userResources = new ResourceDictionary();
            var centeredLabelStyle = new Style(typeof(Label));
            centeredLabelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            centeredLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            centeredLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            userResources.Add(centeredLabelStyle);
            var antipassbackTextConverter = new BoolToStringConverter
            {
                TrueValue = AppResource.Enabled,
                FalseValue = AppResource.Disabled,
                NullValue = AppResource.Unknown
            };
            userResources.Add("APBTextConverter", antipassbackTextConverter);
            var blockedTextConverter = new BoolToStringConverter
            {
                TrueValue = AppResource.Disabled,
                FalseValue = AppResource.Enabled,
                NullValue = AppResource.Unknown
            };
            userResources.Add("BlockedTextConverter", blockedTextConverter);

            ViewModelLocator.SetAutowireViewModel(this, true);
            Title = AppResource.DetailInformation;
            Style = FindStaticResource<Style>("AlternativePageStyle");

            var mainGrid = new Grid
            {
                RowSpacing = 0d,
                RowDefinitions =
                {
                    new RowDefinition { Height = 5 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 25 }
                }
            };

            var eventGroupLabel = new Label
            {
                Style = FindStaticResource<Style>("GroupLabelStyle"),
                Text = AppResource.Event
            };
            Grid.SetRow(eventGroupLabel, 1);
            mainGrid.Children.Add(eventGroupLabel);

            mainGrid.Children.Add(CreateDetailRow(AppResource.Date, new Binding("TimeText"), 2));
            mainGrid.Children.Add(CreateDetailRow(AppResource.ControlPoint, new Binding("ReportVm.ControllerName"), 3));
            mainGrid.Children.Add(CreateDetailRow(AppResource.Event, new Binding("ReportVm.Event", converter: reportEventToTextConverter), 4));

            var keyUserGroupLabel = new Label
            {
                Style = FindStaticResource<Style>("GroupLabelStyle")
            };
            Grid.SetRow(keyUserGroupLabel, 5);
            keyUserGroupLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("User", converter: nullToFalseConverter));
            keyUserGroupLabel.Text = AppResource.KeyUser;
            mainGrid.Children.Add(keyUserGroupLabel);

            var userGrid = new Grid
            {
                Resources = userResources,
                Padding = new Thickness(0d, 15d, 0d, 0d),
                RowSpacing = 0d,
                RowDefinitions =
                {
                    new RowDefinition { Height = 120 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            userGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                FindStaticResource<Color>("BackgroundColorLight"),
                FindStaticResource<Color>("BackgroundColorDark"));
            Grid.SetRow(userGrid, 6);
            userGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("User", converter: nullToFalseConverter));

            var userImage = new CachedImage
            {
                DownsampleWidth = 650d
            };
            userImage.SetBinding(CachedImage.SourceProperty, new Binding("UserImage")
            {
                TargetNullValue = ImageNameHelper.UserImagePlaceholderLarge,
                FallbackValue = ImageNameHelper.UserImagePlaceholderLarge
            });
            Grid.SetColumn(userImage, 0);
            Grid.SetRow(userImage, 0);
            userImage.Transformations.Add(new RoundedTransformation { Radius = 45d });
            userGrid.Children.Add(userImage);

            var editUserButton = new ImageButton
            {
                Source = ImageNameHelper.Gear,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0d, 0d, 10d, 0d)
            };
            Grid.SetColumn(editUserButton, 0);
            Grid.SetRow(editUserButton, 0);
            editUserButton.SetBinding(ImageButton.CommandProperty, new Binding("EditUserCommand"));
            userGrid.Children.Add(editUserButton);

            userGrid.Children.Add(CreateDetailRow(AppResource.Name, new Binding("User.Name"), 1));

            var surnameRow = CreateDetailRow(AppResource.Surname, new Binding("User.Surname"), 2);
            surnameRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("User.Surname", converter: nullToFalseConverter));
            userGrid.Children.Add(surnameRow);

            var phoneRow = CreateDetailRow(AppResource.Phone, new Binding("User.Phone"), 3);
            phoneRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("User.Phone", converter: nullToFalseConverter));
            userGrid.Children.Add(phoneRow);

            var emailRow = CreateDetailRow(AppResource.Email, new Binding("User.Email"), 4);
            emailRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("User.Email", converter: nullToFalseConverter));
            userGrid.Children.Add(emailRow);

            var departmentRow = CreateDetailRow(AppResource.Department, new Binding("User.Department.Name"), 5);
            departmentRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("User.Department.Name", converter: nullToFalseConverter)
            {
                FallbackValue = "False"
            });
            userGrid.Children.Add(departmentRow);

            userGrid.Children.Add(CreateDetailRow(AppResource.UserIdType, new Binding("User.KeyTypeModel.Name"), 6));
            userGrid.Children.Add(CreateDetailRow(AppResource.ExpirationDate, new Binding("User.DateEnd"), 7));
            userGrid.Children.Add(CreateDetailRow(AppResource.AccessRights, new Binding("User.KeyUserAccessRights.Name"), 8));
            userGrid.Children.Add(CreateDetailRow(AppResource.Antipassback, new Binding("User.Antipassback", converter: antipassbackTextConverter), 9));
            userGrid.Children.Add(CreateDetailRow(AppResource.Blocked, new Binding("User.IsActive", converter: blockedTextConverter), 10));

            mainGrid.Children.Add(userGrid);

            var scrollView = new ScrollView
            {
                Content = mainGrid
            };
            Content = scrollView;
        }

        private static GridRow CreateDetailRow(string text, BindingBase valueBinding, int row)
        {
            var gridRow = new GridRow
            {
                Style = FindStaticResource<Style>("SettingsGridRowStyleNoSelection")
            };
            gridRow.SetValue(GridRow.TextProperty, text);
            // The value binding resolves against the row's inherited BindingContext.
            gridRow.SetBinding(GridRow.AlternativeTextProperty, valueBinding);
            gridRow.SetValue(GridRow.RowContentProperty, GridRowContent.Content);
            Grid.SetRow(gridRow, row);
            return gridRow;
        }

        private static T FindStaticResource<T>(string key)
        {
            // A missing key or a resource of another type throws rather than returning null.
            return (T)Application.Current.Resources[key];
        }
    }
}
