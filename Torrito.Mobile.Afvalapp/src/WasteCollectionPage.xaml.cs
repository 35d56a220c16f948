namespace Torrito.Mobile.Afvalapp
{
	using FreshMvvm;
	using Xamarin.Essentials;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;


	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WasteCollectionPage : ContentPage
	{
		/// <summary>
		/// Constructs a new instance of the <see cref="WasteCollectionPage" /> class.
		/// </summary>
		public WasteCollectionPage()
        {
			// Loads the compiled XAML, including the empty back button title, so pages pushed on
			// top show no text beside their back arrow.
			this.InitializeComponent();
		}
	}
}
