/*
 * Page code-behind that reacts when a CachedImage's Source changes to a file image, handing it to
 * ModelsHelper.UpdateImageForUser with a 5-unit bottom margin.
 */
using System.ComponentModel;
using Xamarin.Forms;
using ControllerApp.Helpers;
using FFImageLoading.Forms;
using Thickness = Xamarin.Forms.Thickness;

namespace ControllerApp.Views.Reports
{
    public partial class KeyUserInfoPage : ContentPage
    {
        public KeyUserInfoPage()
        {
            InitializeComponent();
        }
        
        void Image_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to other properties, senders that are not a CachedImage and sources that are
            // not file images are ignored.
            if (e.PropertyName == CachedImage.SourceProperty.PropertyName && sender is CachedImage image &&
                image.Source is FileImageSource source)
                ModelsHelper.UpdateImageForUser(source, image, new Thickness(0, 0, 0, 5));
        }
    }
}
