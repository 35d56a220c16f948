/*
 * Selectable alarm time option that pairs a title with an integer value and an enabled flag.
 */
namespace Torrito.Mobile.Afvalapp.Models
{
	public class AlarmTimeSetting
	{
		public bool IsEnabled { get; set; }

		public string Title { get; set; }

		public int Value { get; set; }
	}
}
