using System;

namespace Torrito.Mobile.Afvalapp.Models
{
	/// <summary>
	/// One emptied bin or park visit; BookingType "AP" marks a park visit.
	/// </summary>
	public class WasteCollection
	{
		public string BookingType { get; set; }
		public DateTime BookingDate { get; set; }
		public string Description { get; set; }
		public double Weight { get; set; }
	}
}
