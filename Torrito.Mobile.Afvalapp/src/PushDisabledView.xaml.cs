/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PushDisabledView : ContentView
	{
		public PushDisabledView()
		{
			// Builds the XAML-declared children; named elements are null until this runs.
			InitializeComponent();
		}
	}
}
