using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Behaviors
{
    public class ListViewSelectedItemDeselectsBehavior : ListViewSelectedItemBehavior
    {
        /// <summary>
        /// The base handler runs first and still sees the selected item; clearing afterwards
        /// re-raises the event once with a null item.
        /// </summary>
        protected override void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            base.OnListViewItemSelected(sender, e);
            ((ListView)sender).SelectedItem = null;
        }
    }
}
