/*
 * Plain data for one collection entry: title, icon and whether it includes park visits.
 */
namespace Torrito.Mobile.Afvalapp
{
  public class WasteCollectionItem
  {
    public string Title { get; set; }
    public string Icon { get; set; }
    public bool ContainsParkVisits { get; set; }
  }
}
