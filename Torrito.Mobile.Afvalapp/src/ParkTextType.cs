namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// Indicates what text type we are retrieving
    /// </summary>
    public enum ParkTextType
    {
        /// <summary>
        /// Declaration order gives the values 0 to 3; reordering changes them.
        /// </summary>
        General, 
        Rules,
        Tariff,
        Map
    }
}
