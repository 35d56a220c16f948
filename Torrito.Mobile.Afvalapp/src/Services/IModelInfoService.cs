namespace Torrito.Mobile.Afvalapp.Services
{
    /// <summary>
    /// Interface IModelInfoService
    /// </summary>
    public interface IModelInfoService

    {
        /// <summary>
        /// An iOS-specific lookup, exposed through the shared interface.
        /// </summary>
        string GetIosModelName();
    }
}
