/*
 * Single scheduled pickup with a date, a year and a waste type. The getter maps the type to its
 * localized name.
 */
using System;
using Torrito.Mobile.Afvalapp.Resx;

namespace Torrito.Mobile.Afvalapp.Models
{
	public class WasteCalendar
	{
		public int Id { get; set; }
		public int Year { get; set; }
		public DateTime PickupDate { get; set; }
		public WasteCalendarType PickupType { get; set; }
		/// <summary>
		/// AppResources is read again on every access, so the text follows the current resource
		/// culture without rebuilding the item.
		/// </summary>
		public string WasteCalendarTypeDescription
		{
			get 
			{ 
				if (this.PickupType == WasteCalendarType.Bio)
				{
					return AppResources.WasteTypeBio;
				}
				else if (this.PickupType == WasteCalendarType.BestBag)
				{
					// The enum and resource names differ here: BestBag maps to WasteTypeBest.
					return AppResources.WasteTypeBest;
				}
				else if (this.PickupType == WasteCalendarType.Christmas)
				{
					return AppResources.WasteTypeChristmas;
				}
				else if (this.PickupType == WasteCalendarType.Paper)
				{
					return AppResources.WasteTypePaper;
				}
				else if (this.PickupType == WasteCalendarType.Plastic)
				{
					return AppResources.WasteTypePlastic;
				}
				else if (this.PickupType == WasteCalendarType.GeneralWaste)
				{
					// GeneralWaste maps to WasteTypeGeneral, and PruningWaste below maps to
					// WasteTypePruning.
					return AppResources.WasteTypeGeneral;
				}
				else if (this.PickupType == WasteCalendarType.PruningWaste)
				{
					return AppResources.WasteTypePruning;
				}
				// Any PickupType outside the seven handled values gives an empty string.
				return string.Empty;
			}
		}
	}
}
