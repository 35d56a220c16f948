/*
 * Builds a street map showing the given span, with one unlabeled place pin at the span's centre.
 */
using Xamarin.Forms.Maps;

namespace Torrito.Mobile.Afvalapp
{
  public class NoScrollMap : Map
  {
    public NoScrollMap(MapSpan span) : base(span)
    {
      MapType = MapType.Street;
      var centerPin = new Pin()
      {
        Type = PinType.Place,
        Position = span.Center,
        Label = ""
      };

      Pins.Add(centerPin);
    }
  }
}
