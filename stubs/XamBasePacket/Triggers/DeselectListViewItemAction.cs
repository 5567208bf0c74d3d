// Stand-in for XamBasePacket (not served here): trigger action that clears a ListView's selection.
using Xamarin.Forms;

namespace XamBasePacket.Triggers
{
    public class DeselectListViewItemAction : TriggerAction<ListView>
    {
        protected override void Invoke(ListView sender)
        {
            sender.SelectedItem = null;
        }
    }
}
