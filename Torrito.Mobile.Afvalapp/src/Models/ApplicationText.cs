/*
 * Block of HTML text for a region, typed by ApplicationTextType and tagged with a language. It
 * carries both LocalId and Id.
 */
using System;

namespace Torrito.Mobile.Afvalapp.Models
{
	public class ApplicationText
	{
		public int LocalId { get; set; }

		public long Id { get; set; }

		public ApplicationTextType Type { get; set; }

		public string ContentHtml { get; set; }

		public string Language { get; set; }

		public long RegionId { get; set; }
		public virtual Region Region { get; set; }
	}
}
