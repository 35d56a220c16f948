namespace Torrito.Mobile.Afvalapp.Models
{
	/// <summary>
	/// Drop-off container; Description is the comma-separated list of waste types it takes.
	/// </summary>
	public class WasteDisposal
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Code { get; set; }
		public double LatitudeNumeric { get; set; }
		public double LongitudeNumeric { get; set; }
	}
}
