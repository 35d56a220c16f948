/*
 * News item with HTML content, a start date, an optional end date, language and region.
 * ContentStripped builds a plain-text preview.
 */
using System;
using System.Text.RegularExpressions;

namespace Torrito.Mobile.Afvalapp.Models
{
	public class News
	{
		public long Id { get; set; }
		public string Title { get; set; }
		public string ContentHtml { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public string Language { get; set; }
		public long RegionId { get; set; }
		public string ContentStripped {
			// ContentHtml must be non-null here. The regex removes everything between angle
			// brackets, so "<p>Hi</p>" becomes "Hi".
			get
			{
				// remove html tags
				string text = Regex.Replace(this.ContentHtml, "<[^>]*>", String.Empty);

				// if temp (raw value) is > 200, cut to 200 chars
				if (text.Length > 200)
				{
					// A 250-character text becomes its first 200 characters plus "...", 203
					// characters in all.
					text = text.Substring(0, 200) + "...";
				}

				// Newlines are replaced after truncation, so the 200-character cut counts them as
				// text.
				text = text.Replace(Environment.NewLine, " ");
				
				return text;
			}
		}
		public virtual Region Region { get; set; }
	}
}
