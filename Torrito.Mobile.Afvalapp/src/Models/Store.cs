namespace Torrito.Mobile.Afvalapp.Models
{
	/// <summary>
	/// Store of a region in one language, with its opening times as HTML and its position.
	/// </summary>
	public class Store
	{
		public long Id { get; set; }
		public string Title { get; set; }
		public string Address { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string TimesOpenHtml { get; set; }
		public int Order { get; set; }
		public string Language { get; set; }
		public long RegionId { get; set; }
	}
}
