namespace Torrito.Mobile.Afvalapp.Models
{
	/// <summary>
	/// Municipality in which a report category can be used.
	/// </summary>
	public class City
	{
		public long Id { get; set; }
		public string CityName { get; set; }
	}
}
