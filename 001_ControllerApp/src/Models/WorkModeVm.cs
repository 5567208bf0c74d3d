/*
 * Presents a work mode with the localized name and description the base receives from extension
 * lookups on the code, and exposes both as one formatted text in two sizes.
 */
using ControllerApp.Entities;
using ControllerApp.Extensions;
using Xamarin.Forms;

namespace ControllerApp.Models
{
    public class WorkModeVm : BaseTypeBindableBase<WorkMode>
    {
        public WorkModeVm(WorkMode code) : base(code, code.ToTextResource(), code.ToDescriptionResource())
        {
            this.RaisePropertyChanged(nameof(FormattedTitle));
        }

        public FormattedString FormattedTitle
        {
            get
            {
                // A new FormattedString is built on every read: the name in the small size, a
                // spacer span, then the description in the micro size. On iOS the spacer is an
                // extra line with a low line height; elsewhere it is an empty span.
                FormattedString title = new FormattedString();

                title.Spans.Add(new Span { Text = this.Name + "\n", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), LineHeight = 1.2});

                title.Spans.Add(Device.RuntimePlatform == Device.iOS
                    ? new Span { Text = "\n", LineHeight = 0.2 }
                    : new Span());


                title.Spans.Add(new Span { Text = this.Description, FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) });

                return title;
            }
        }
    }
}
