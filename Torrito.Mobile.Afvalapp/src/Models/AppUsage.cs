/*
 * Usage record for one installation. It holds the region key, address parts, OS, device name, card
 * number and a municipality id.
 */
using Torrito.Mobile.Afvalapp.Helpers;

namespace Torrito.Mobile.Afvalapp.Models
{
	public class AppUsage
	{
		public string InstallationId { get; set; }
		public string RegionKey { get; set; }
		public string ZipCode { get; set; }
		public string HouseNumber { get; set; }
		public string HouseNumberAddition { get; set; }
		public string OsType { get; set; }
		public string DeviceName { get; set; }
		public string CardNumber { get; set; }
		/// <summary>
		/// Nullable, so a record can be sent without a municipality.
		/// </summary>
		public long? MunicipalityId { get; set; }
	}
}
