using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Helpers
{
	public static class ColorExtensions
	{
		/// <summary>
		/// Components are 0–1 and scaled to 0–255 before the factor is applied and the result
		/// truncated. With 0.8, a channel of 200 becomes 160. The result is opaque, because the
		/// input alpha is not carried over.
		/// </summary>
		public static Color ChangeColorBrightness (this Color color, float correctionFactor)
		{
			var l_Red = (float)color.R * 255f;
			var l_Green = (float)color.G * 255f;
			var l_Blue = (float)color.B * 255f;

			var l_MixedRed = l_Red * correctionFactor;
			var l_MixedGreen = l_Green * correctionFactor;
			var l_MixedBlue = l_Blue * correctionFactor;

			return Color.FromRgb((int)l_MixedRed, (int)l_MixedGreen, (int)l_MixedBlue);
		}
	}
}
