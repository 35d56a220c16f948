/*
 * String and color helpers that normalize text input and format a color as a #RRGGBB hex string.
 */
using System;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Helpers
{
	public static class Extensions
	{
		public static string Sanitize (this string text)
		{
			if (text == null) return null;

			// Strips every space, including inner ones, and uppercases the result, so " 1234 ab "
			// becomes "1234AB".
			return text.Trim().Replace(" ", "").ToUpper();
		}

		public static string ToHex (this Color color)
		{
			var r = (int)(color.R * 255);
			var g = (int)(color.G * 255);
			var b = (int)(color.B * 255);
			return string.Format("#{0:X2}{1:X2}{2:X2}", r, g, b);
		}
	}
}
