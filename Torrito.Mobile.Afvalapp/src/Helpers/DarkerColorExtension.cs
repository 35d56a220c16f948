/*
 * Markup extension for XAML that looks up the region color named by Text and returns it at 0.8
 * brightness, a darker shade of the same theme color.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp.Helpers
{
	[ContentProperty("Text")]
	public class DarkerColorExtension : IMarkupExtension
	{
		public string Text { get; set; }

		public object ProvideValue (IServiceProvider serviceProvider)
		{
			return ThemeColor.FromResource(Text)
				.ChangeColorBrightness(0.8f);
		}
	}
}
