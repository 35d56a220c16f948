/*
 * A ContentPage subclass that adds no behaviour to ContentPage.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
  public class ParkDetailContentPage : ContentPage
  {
    public ParkDetailContentPage()
    {
    }
  }
}
