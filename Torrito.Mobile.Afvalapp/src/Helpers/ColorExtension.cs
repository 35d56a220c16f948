/*
 * Markup extension for XAML that returns the color resource named by its Text content, resolved
 * for the current region through ThemeColor.FromResource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp.Helpers
{
	[ContentProperty("Text")]
	public class ColorExtension : IMarkupExtension
	{
		public string Text { get; set; }

		public object ProvideValue (IServiceProvider serviceProvider)
		{
			return ThemeColor.FromResource(Text);
		}
	}
}
