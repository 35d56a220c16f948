/*
 * A map that carries a list of waste disposal pins and turns taps passed to OnTap into a MapTapped
 * event that carries the tapped position.
 */
using System;
using System.Collections.Generic;
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms.Maps;

namespace Torrito.Mobile.Afvalapp
{
  public class ReportLocationMap : Map
  {
    private List<WasteDisposalPin> _wasteDisposalPins = new List<WasteDisposalPin>();
    public List<WasteDisposalPin> WasteDisposalPins
    {
      get => _wasteDisposalPins;
      set
      {
        // List equality is by reference, so only assigning a different list raises a change;
        // adding to the current list does not.
        if (Equals(_wasteDisposalPins, value))
        {
          return;
        }

        _wasteDisposalPins = value;
        OnPropertyChanged();
      }
    }

    public ReportLocationMap()
    {
    }

    public event EventHandler<MapTapEventArgs> MapTapped;
    public void OnTap(Position coordinate)
    {
      // With no subscribers the tap is dropped.
      MapTapped?.Invoke(this, new MapTapEventArgs { Position = coordinate });
    }
  }
}
