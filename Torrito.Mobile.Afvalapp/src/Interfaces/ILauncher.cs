using System;
using System.Threading.Tasks;

namespace Torrito.Mobile.Afvalapp.Interfaces
{
    /// <summary>
    /// CanOpenAsync only tests and OpenAsync only opens. TryOpenAsync does both and reports the
    /// result, so one call covers both steps.
    /// </summary>
    public interface ILauncher
    {
        /// <summary>
        /// Determines whether the specified URI can be opened by the system.
        /// </summary>
        /// <param name="uri">The URI to test whether the system can open.</param>
        /// <returns>The value <see langword="true" /> if the system can open the specified URI; otherwise <see langword="false" />.</returns>
        Task<bool> CanOpenAsync(Uri uri);

        /// <summary>
        /// Request the operating system to open the specified URI with the default
        /// registered application.
        /// </summary>
        /// <param name="uri">The URI to open.</param>
        Task OpenAsync(Uri uri);

        /// <summary>
        /// Attempts to request the operating system to open the specified URI with the default
        /// registered application.
        /// </summary>
        /// <param name="uri">The URI to attempt to open.</param>
        /// <returns>The value <see langword="true" /> if the operating system reported that the specified URI can be opened; otherwise <see langword="false" />.</returns>
        Task<bool> TryOpenAsync(Uri uri);
    }
}
