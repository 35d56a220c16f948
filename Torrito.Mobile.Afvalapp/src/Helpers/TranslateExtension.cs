/*
 * XAML markup extension that resolves its Text key to a localized string. It tries a
 * region-specific key first, then the plain key, and finally returns the key itself.
 */
using System.Reflection;
using System.Resources;
using System.Globalization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Torrito.Mobile.Afvalapp.Interfaces;

namespace Torrito.Mobile.Afvalapp.Helpers
{
	[ContentProperty("Text")]
	public class TranslateExtension : IMarkupExtension
	{
		private const string ResourceId = "Torrito.Mobile.Afvalapp.Resx.AppResources";
		readonly CultureInfo cultureInfo;

		public TranslateExtension()
		{
			// On iOS and Android the culture comes from the platform ILocalize service; elsewhere
			// it stays null, and ResourceManager then uses the current UI culture.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
				case Device.Android:
					cultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
					break;
			}
		}

		public string Text { get; set; }

		public object ProvideValue(System.IServiceProvider serviceProvider)
		{
			if (Text == null)
				return "";
				
			var resmgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);

            if(Settings.RegionKey != null)
            {
                // For Text "WasteTypeBio" and RegionKey "north", the key "WasteTypeBio_north" is
                // tried before "WasteTypeBio".
                var resultRegion = resmgr.GetString(Text + "_" + Settings.RegionKey, cultureInfo);

                if (resultRegion != null)
                    return resultRegion;
            }

			var result = resmgr.GetString(Text, cultureInfo);

			// A missing resource shows the key text itself instead of nothing.
			if (result == null)
				result = Text;

			return result;
		}
	}
}
