/*
 * Clears the ListView's selection whenever an item is selected, so rows act as taps and no row
 * stays highlighted; the handler is wired on attach and removed on detach.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Behaviors
{
    public class ListViewNoSelectionBehavior : Behavior<ListView>
    {
        protected override void OnAttachedTo(ListView listview)
        {
            listview.ItemSelected += OnItemSelected;
            base.OnAttachedTo(listview);
        }

        protected override void OnDetachingFrom(ListView listview)
        {
            listview.ItemSelected -= OnItemSelected;
            base.OnDetachingFrom(listview);
        }

        /// <summary>
        /// Setting null raises ItemSelected once more with a null item, which sets null again
        /// without a change, so it stops there.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
