/*
 * Helpers that look at user images and page edit checks. UpdateImageForUser adjusts an image
 * view's layout depending on whether it shows the large user placeholder or a real photo.
 */
using ControllerApp.Interfaces.Storage;
using FFImageLoading.Forms;
using Prism.Services;
using System;
using Xamarin.Forms;

namespace ControllerApp.Helpers
{
    public static class ModelsHelper
    {
        [Obsolete]
        public static bool CanEdit(string pageName, IAppSettingsService appSettingsService)
        {
            return true;
        }

        public static bool CanEditWithPopup(string pageName, IAppSettingsService appSettingsService,
            IPageDialogService pageDialogService)
        {
            return true;
        }

        public static void UpdateImageForUser(FileImageSource source, CachedImage view, Thickness? fullMargin = null)
        {
            // The placeholder is centred and fitted with no margin. Its width and height requests
            // are left as they were.
            if (source.File.Equals(ImageNameHelper.UserImagePlaceholderLarge, StringComparison.OrdinalIgnoreCase))
            {
                view.Aspect = Aspect.AspectFit;
                view.VerticalOptions = LayoutOptions.Center;
                view.HorizontalOptions = LayoutOptions.Center;
                view.Margin = new Thickness(0, 0);
            }
            else
            {
                // In Xamarin.Forms, -1 clears earlier size requests, so a real photo fills the
                // available space.
                view.WidthRequest = -1;
                view.HeightRequest = -1;
                view.Aspect = Aspect.AspectFill;
                view.VerticalOptions = LayoutOptions.Fill;
                view.HorizontalOptions = LayoutOptions.Fill;
                // When no margin is passed, 30 is used on top and 10 on the bottom.
                view.Margin = fullMargin ?? new Thickness(0, 30, 0, 10);
            }
        }
    }
}
