/*
 * Resolves a color from the application resource dictionary, adding the current region to the key.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Helpers
{
	public static class ThemeColor
	{
		public static Color FromResource (string resource)
		{
			try
			{
				// With Settings.RegionKey set to R, "Primary" is looked up as "Primary_R". A
				// missing key or a value that is not a Color falls through to fuchsia.
				return (Color)Application.Current.Resources[resource + (!string.IsNullOrEmpty(Settings.RegionKey) ? "_" + Settings.RegionKey : string.Empty)];
			}
			catch
			{
				return Color.Fuchsia;
			}
		}
	}
}
