using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Behaviors
{
    /// <summary>
    /// Behavior used for setting the attachment in ListViews
    /// </summary>
    public interface IBehavior
    {
        /// <summary>
        /// BindableProperty
        /// </summary>
        BindableObject AssociatedObject { get; }

        /// <summary>
        /// Attach a BindableProperty
        /// </summary>
        /// <param name="associatedObject">BindableObject</param>
        void Attach(BindableObject associatedObject);

        /// <summary>
        /// Removes the attachement of a BindablePropery
        /// </summary>
        void Detach();
    }
}
