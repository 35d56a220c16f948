using System.Windows.Input;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Behaviors
{
    public class ListViewSelectedItemBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ListViewSelectedItemBehavior));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttachedTo(ListView listview)
        {
            // Behaviors don't inherit the binding context, so the list's is passed on for the
            // Command binding.
            BindingContext = listview.BindingContext;
            listview.BindingContextChanged += OnListViewBindingContextChanged;
            listview.ItemSelected += OnListViewItemSelected;
            base.OnAttachedTo(listview);
        }

        protected override void OnDetachingFrom(ListView listview)
        {
            listview.BindingContextChanged -= OnListViewBindingContextChanged;
            listview.ItemSelected -= OnListViewItemSelected;
            base.OnDetachingFrom(listview);
        }

        void OnListViewBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = ((ListView)sender).BindingContext;
        }

        /// <summary>
        /// Runs the command with the selected item. Clearing the selection also raises this event,
        /// with a null item, which is ignored.
        /// </summary>
        protected virtual void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            if (Command != null && Command.CanExecute(e.SelectedItem))
                Command.Execute(e.SelectedItem);
        }
    }
}
