namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// FormFieldConfiguration.cs
    /// </summary>
    public enum FormFieldConfiguration {
        /// <summary>
        /// Option:
        /// Required
        /// </summary>
        Required,

        /// <summary>
        /// Option:
        /// Optional
        /// </summary>
        Optional,

        /// <summary>
        /// Option:
        /// NotUsed
        /// </summary>
        NotUsed
    }
}
