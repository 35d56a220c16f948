using FreshMvvm;

namespace Torrito.Mobile.Afvalapp.Models
{
    /// <summary>
    /// ApplicationTextType
    /// </summary>
    public enum ApplicationTextType
    {
        /// <summary>
        /// Option:
        /// About
        /// </summary>
        About,

        /// <summary>
        /// Option:
        /// Contact
        /// </summary>
        Contact,

        /// <summary>
        /// Option:
        /// Proclaimer
        /// </summary>
        Proclaimer,

        /// <summary>
        /// Option:
        /// Recycle intake
        /// </summary>
        RecycleIntake,

        /// <summary>
        /// Option:
        /// Recycle retrieval
        /// </summary>
        RecycleRetrieval
    }
}
