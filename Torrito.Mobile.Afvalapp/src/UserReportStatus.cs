namespace Torrito.Mobile.Afvalapp {

    /// <summary>
    /// UserReportStatus enum
    /// </summary>
    public enum UserReportStatus {
        /// <summary>
        /// Option:
        /// Unknown
        /// </summary>
        Unknown,

        /// <summary>
        /// Option:
        /// Reported
        /// </summary>
        Reported,

        /// <summary>
        /// Option:
        /// Pending
        /// </summary>
        Pending,

        /// <summary>
        /// Option:
        /// Completed
        /// </summary>
        Completed,

    }
}
