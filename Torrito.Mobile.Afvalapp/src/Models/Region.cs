/*
 * Configuration of a region. It holds the region's identity and key, one Uses flag per app
 * feature, and the region's texts, parks, stores, tips and waste items. Screens can read these
 * flags to decide which sections a region offers.
 */
using System.Collections.Generic;

namespace Torrito.Mobile.Afvalapp.Models
{
	public class Region
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public string RegionKey { get; set; }
		public bool UsesCalendar { get; set; }
		public bool UsesCard { get; set; }
		public bool UsesWasteIntakeOverview { get; set; }
		public bool UsesWasteItemWizard { get; set; }
		public bool UsesTips { get; set; }
		public bool UsesStreetIntakePoints { get; set; }
		public bool UsesAbout { get; set; }
		public bool UsesContact { get; set; }
		public bool UsesStores { get; set; }
		public bool UsesParks { get; set; }
		/// <summary>
		/// These lists have no initializer, so each stays null until it is assigned or populated.
		/// </summary>
		public virtual List<ApplicationText> ApplicationTexts { get; set; }
		public virtual List<Park> Parks { get; set; }
		public virtual List<Store> Stores { get; set; }
		public virtual List<Tip> Tips { get; set; }
		public virtual List<WasteItem> WasteItems { get; set; }
		/// <summary>
		/// Spelled UseWasteNotifications, unlike the Uses prefix of the other flags.
		/// </summary>
		public bool UseWasteNotifications { get; set; }
	}
}
