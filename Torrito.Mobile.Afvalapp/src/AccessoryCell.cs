/*
 * Defines a ViewCell with a bindable string Accessory that defaults to an empty string and binds
 * two-way by default.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
  public class AccessoryCell : ViewCell
  {
    public static readonly BindableProperty AccessoryProperty = BindableProperty.Create(nameof(Accessory), typeof(string), typeof(AccessoryCell), "",
                                                                                        BindingMode.TwoWay,
                                                                                        propertyChanged: HandleAccessoryChanged);

    public string Accessory
    {
      get => (string)GetValue(AccessoryProperty);
      set
      {
        if (Accessory == value)
        {
          return;
        }

        SetValue(AccessoryProperty, value);
        OnPropertyChanged();
      }
    }

    static void HandleAccessoryChanged(BindableObject bindable, object oldValue, object newValue)
    {
      var cell = (AccessoryCell)bindable;
      // Writes the new value back through the property. The setter finds it already equal and
      // returns, so this round trip ends after one step instead of recursing.
      cell.Accessory = (string)newValue;
    }
  }
}
