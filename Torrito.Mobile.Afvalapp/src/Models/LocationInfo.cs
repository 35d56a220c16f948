/*
 * Address with X and Y coordinates and a waste disposal code.
 */
namespace Torrito.Mobile.Afvalapp.Models
{
	public class LocationInfo
	{
		public string Address { get; set; }

		public double XCoordinate { get; set; }

		public double YCoordinate { get; set; }

		public string WasteDisposalCode { get; set; }
	}
}
