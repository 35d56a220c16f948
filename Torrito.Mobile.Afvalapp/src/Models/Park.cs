namespace Torrito.Mobile.Afvalapp.Models
{
	/// <summary>
	/// Recycling park of a region in one language, with its HTML texts and position.
	/// </summary>
	public class Park
	{
		public long Id { get; set; }
		public string Title { get; set; }
		public string Address { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string GeneralTextHtml { get; set; }
		public string RulesTextHtml { get; set; }
		public string TariffTextHtml { get; set; }
		public int Order { get; set; }
		public string Language { get; set; }
		public long RegionId { get; set; }
	}
}
