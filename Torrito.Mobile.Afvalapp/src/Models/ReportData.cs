/*
 * Wraps the report categories a user may choose from.
 */
using System.Collections.Generic;

namespace Torrito.Mobile.Afvalapp.Models
{
	public class ReportData
	{
		public IList<UserReportCategory> AllowedCategories { get; set; }
	}
}
