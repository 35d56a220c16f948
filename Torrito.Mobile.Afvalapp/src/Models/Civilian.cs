namespace Torrito.Mobile.Afvalapp.Models
{
	/// <summary>
	/// Resident known to the NSI: the address and card sent for verification, and the codes and
	/// municipality that come back.
	/// </summary>
	public class Civilian
	{
		public string Zipcode { get; set; }

		public int HouseNumber { get; set; }

		public string HouseNumberAddition { get; set; }

		public string LoginName { get; set; }

		public string Street { get; set; }

		public string City { get; set; }

		public string ObjectCode { get; set; }

		public string SubjectCode { get; set; }

		public long MunicipalityId { get; set; }

		public Municipality Municipality { get; set; }
	}
}
