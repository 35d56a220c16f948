/*
 * A compiled XAML content view with no logic beyond loading its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class LoadingView : ContentView {
		public LoadingView() {
			InitializeComponent();
		}
	}
}
