/*
 * Grid cell that, whenever its binding context becomes a report view model, shows that model's
 * photo or, when it is null or empty, a large placeholder image.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ControllerApp.Models;
using ControllerApp.Helpers;

namespace ControllerApp.Views.Cells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportResultCell : Grid
	{
		public ReportResultCell()
		{
			InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			var img = UserPhoto;

			if (this.BindingContext is ReportVm vm)
			{
				var photo = !String.IsNullOrEmpty(vm.Photo) ? vm.Photo : ImageNameHelper.UserImagePlaceholderLarge;
				// Clearing the source first drops the previous context's image before the new one
				// is assigned.
				img.Source = null;
				img.Source = photo;
			}
		}
	}
}
