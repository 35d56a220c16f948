/*
 * Plain data for one alarm option: a waste calendar type, its title and whether it is on.
 */
using System;

namespace Torrito.Mobile.Afvalapp
{
    public class AlarmWasteTypeSetting
    {
        public bool IsEnabled { get; set; }
        public string Title { get; set; }
        public WasteCalendarType Type { get; set; }
  }
}
