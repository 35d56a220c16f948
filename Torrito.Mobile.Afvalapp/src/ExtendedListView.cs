/*
 * A ListView that recycles its cells and hides the vertical scrollbar. Its two flags, CanScroll
 * and CanSelect, raise a change notification only when their value changes.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
  public class ExtendedListView : ListView
  {
    /// <summary>
    /// RecycleElement reuses cell instances while scrolling, so cells must take their state from
    /// the binding context.
    /// </summary>
    public ExtendedListView() : base(ListViewCachingStrategy.RecycleElement)
    {
      VerticalScrollBarVisibility = ScrollBarVisibility.Never;
    }

    /// <summary>
    /// Plain properties rather than BindableProperty, so they cannot be binding targets; both start
    /// false.
    /// </summary>
    private bool _canScroll;
    public bool CanScroll
    {
      get => _canScroll;

      set
      {
        if (_canScroll == value)
        {
          return;
        }

        _canScroll = value;
        OnPropertyChanged();
      }
    }

    private bool _canSelect;
    public bool CanSelect
    {
      get => _canSelect;

      set
      {
        if (_canSelect == value)
        {
          return;
        }

        _canSelect = value;
        OnPropertyChanged();
      }
    }
  }
}
