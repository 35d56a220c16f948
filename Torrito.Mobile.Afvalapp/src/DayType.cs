namespace Torrito.Mobile.Afvalapp {

    /// <summary>
    /// DayType enum
    /// </summary>
    public enum DayType {

        /// <summary>
        /// Option:
        /// SameDay
        /// </summary>
        SameDay,

        /// <summary>
        /// Option:
        /// DayBefore
        /// </summary>
        DayBefore,

        /// <summary>
        /// Option:
        /// TwoDaysBefore
        /// </summary>
        TwoDaysBefore,

    }
}
