/*
 * Tip with HTML content and language, tied to its region through RegionId and Region.
 */
namespace Torrito.Mobile.Afvalapp.Models
{
	public class Tip
	{
        public long Id { get; set; }
		public string Title { get; set; }
		public string ContentHtml { get; set; }
		public string Language { get; set; }
		public long RegionId { get; set; }
		public virtual Region Region { get; set; }
	}
}
