/*
 * Offline window with begin and end times and a flag that says whether it is offline.
 */
using System;

namespace Torrito.Mobile.Afvalapp.Models
{
	public class NsiSettings
	{
		public DateTime NsiBeginOfflineTime { get; set; }
		public DateTime NsiEndOfflineTime { get; set; }
		public bool IsNsiOffline { get; set; }
	}
}
