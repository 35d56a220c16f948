/*
 * Entry for sorting one waste item in a region and language. It holds the item title, how to hand
 * it in, the reason, and remarks.
 */
namespace Torrito.Mobile.Afvalapp.Models
{
	public class WasteItem
	{
        public long ID { get; set; }
		public long RegionId { get; set; }
		public string Title { get; set; }
		public string HandInThrough { get; set; }
		public string BecauseItIs { get; set; }
		public string Remarks { get; set; }
		public string Language { get; set; }
		public virtual Region Region { get; set; }
	}
}
