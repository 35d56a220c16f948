/*
 * A map holding a list of waste disposal pins that announces when that list is replaced.
 */
using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace Torrito.Mobile.Afvalapp
{
  public class WasteDisposalMap : Map
  {
    private List<WasteDisposalPin> _wasteDisposalPins = new List<WasteDisposalPin>();
    public List<WasteDisposalPin> WasteDisposalPins
    {
      get => _wasteDisposalPins;
      set
      {
        // Reference equality on the list: only a new list instance raises a change, not edits to
        // the current one.
        if (Equals(_wasteDisposalPins, value))
        {
          return;
        }

        _wasteDisposalPins = value;
        OnPropertyChanged();
      }
    }

    public WasteDisposalMap()
    {
    }
  }
}
