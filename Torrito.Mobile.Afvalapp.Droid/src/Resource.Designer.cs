#pragma warning disable 1591

namespace Torrito.Mobile.Afvalapp.Droid {
	/// <summary>
	/// Designer-generated class that contains all compile-time external (non-localizable) resource references.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		static Resource() {
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}

#pragma warning restore 1591
