/*
 * Scales the red, green and blue channels of a color by one factor, so a factor below 1 darkens it
 * and a factor above 1 lightens it.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Helpers
{
	public static class ColorExtensions
	{
		public static Color ChangeColorBrightness (this Color color, float correctionFactor)
		{
			var red = (float)color.R * 255f;
			var green = (float)color.G * 255f;
			var blue = (float)color.B * 255f;

			var mixedRed = red * correctionFactor;
			var mixedGreen = green * correctionFactor;
			var mixedBlue = blue * correctionFactor;

			// Each product is truncated to int, so a channel at 200 scaled by 0.8 becomes 160.
			// Alpha is dropped and the result is opaque.
			return Color.FromRgb((int)mixedRed, (int)mixedGreen, (int)mixedBlue);
		}
	}
}
