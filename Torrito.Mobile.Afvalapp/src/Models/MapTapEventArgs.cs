/*
 * Carries the map position where a tap happened.
 */
namespace Torrito.Mobile.Afvalapp.Models
{
	public class MapTapEventArgs
	{
		public Xamarin.Forms.Maps.Position Position { get; set; }
	}
}
