/*
 * A ViewCell subclass that adds no behaviour to ViewCell.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
  public class MenuViewCell : ViewCell
  {
    public MenuViewCell()
    {
    }
  }
}
