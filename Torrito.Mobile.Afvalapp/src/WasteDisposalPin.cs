/*
 * A map pin extended with an id, a code and a comma-separated Types string, from which TypesText
 * derives a normalized key. Each setter compares ordinally and notifies only on a real change.
 * Types also notifies TypesText, because TypesText is computed from Types and has no setter of its
 * own.
 */
using System;
using System.Linq;
using Xamarin.Forms.Maps;

namespace Torrito.Mobile.Afvalapp
{
  public class WasteDisposalPin : Pin
  {
    private string _pinId;
    public string PinId
    {
      get => _pinId;
      set
      {
        if (string.Equals(_pinId, value, StringComparison.Ordinal))
        {
	      return;
        }
        
	    _pinId = value;
	    OnPropertyChanged();
      }
    }

    private string _types;
    public string Types
    {
      get => _types;
      set
      {
        if (string.Equals(_types, value, StringComparison.Ordinal))
        {
          return;
        }

        _types = value;
        OnPropertyChanged(nameof(TypesText));
        OnPropertyChanged();  
      }
    }
    
    private string _code;
    public string Code
    {
      get => _code;
      set
      {
        if (string.Equals(_code, value, StringComparison.Ordinal))
        {
	      return;
        }
        
	    _code = value;
	    OnPropertyChanged();
      }
    }

    public string TypesText
    {
      get
      {
        if (Types == "home")
        {
          return Types;
        }
        
        // Removes spaces, splits on commas, drops duplicates and sorts, then joins with
        // underscores and lowers the case. For example "paper, glass,paper" becomes
        // "paper,glass,paper", then [paper, glass], sorted [glass, paper], giving "glass_paper".
        // Sorting makes the key independent of input order.
        var types = Types.Replace(" ", "").Split(',').Distinct().OrderBy(x => x).ToList();
        return string.Join("_", types).Trim().ToLower();
      }
    }
  }
}
