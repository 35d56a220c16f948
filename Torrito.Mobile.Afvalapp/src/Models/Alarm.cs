/*
 * Alarm setup for one installation and object code. It holds one alert flag per waste type, plus
 * day type, alert hour, platform, language and an active flag.
 */
namespace Torrito.Mobile.Afvalapp.Models
{
	public class Alarm
	{
		public long Id { get; set; }
		public string InstallationId { get; set; }
		public string ObjectCode { get; set; }
		public string Platform { get; set; }
		public string Language { get; set; }
		public bool HasAlertBestBag { get; set; }
		public bool HasAlertBio { get; set; }
		public bool HasAlertChristmas { get; set; }
		public bool HasAlertPaper { get; set; }
		public bool HasAlertPlastic { get; set; }
		public bool HasAlertGeneralWaste { get; set; }
		public bool HasAlertPruningWaste { get; set; }
		/// <summary>
		/// Kept as a plain int here, while AlarmDayTypeSetting uses the DayType type.
		/// </summary>
		public int DayType { get; set; }
		public int AlertHour { get; set; }
		public bool IsActive { get; set; }
	}
}
