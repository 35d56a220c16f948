/*
 * Selectable day-type option that pairs a DayType with a title and an enabled flag.
 */
namespace Torrito.Mobile.Afvalapp.Models
{
	public class AlarmDayTypeSetting
	{
		public bool IsEnabled { get; set; }

		public string Title { get; set; }

		public DayType Type { get; set; }
	}
}
