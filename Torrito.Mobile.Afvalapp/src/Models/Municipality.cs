/*
 * Municipality with its region key and flags that choose which sections to show.
 */
namespace Torrito.Mobile.Afvalapp.Models
{
	public class Municipality
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public bool ShowWeight { get; set; }

		public bool ShowParkVisits { get; set; }

		public bool ShowWasteCollections { get; set; }

		public string RegionKey { get; set; }
	}
}
