namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// Waste Calendar type
    /// Describes the WasteCodeGroup selection
    /// </summary>
    public enum WasteCalendarType
    {
        /// <summary>
        /// Algemene huishoudelijke afval (grijze bak)
        /// </summary>
        GeneralWaste,
        /// <summary>
        /// vegetable waste
        /// </summary>
        Bio,
        /// <summary>
        /// papercar
        /// </summary>
        Paper,
        /// <summary>
        /// pruningwaste
        /// </summary>
        PruningWaste,
        /// <summary>
        /// Christmas, amount = 1x per jaar
        /// </summary>
        Christmas,
        /// <summary>
        /// plastic
        /// </summary>
        Plastic,
        /// <summary>
        /// BestBag Huissorteerbak with 5 compartments:
        /// </summary>
        BestBag,

        /// <summary>
        /// for development purpose and default
        /// </summary>
        None
    }
}
