/*
 * Base for behaviors that track one bindable object. Attach stores the target and then calls the
 * subclass's OnAttach. Detach calls OnDetach first and only then clears the target, so both hooks
 * run while AssociatedObject still holds it.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Behaviors
{
    public abstract class BaseBehavior : BindableObject, IBehavior
    {
        #region Members

        private BindableObject _associatedObject;

        #endregion

        #region Properties

        public virtual BindableObject AssociatedObject
        {
            get { return _associatedObject; }

            private set
            {
                // Setting the same object again stores nothing and raises no change notification.
                if (Equals(_associatedObject, value))
                {
                    return;
                }
                _associatedObject = value;
                OnPropertyChanged("AssociatedObject");
            }
        }

        #endregion

        #region Methods

        public virtual void Detach()
        {
            OnDetach();
            AssociatedObject = null;
        }

        public virtual void Attach(BindableObject associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttach();
        }

        protected abstract void OnAttach();

        protected abstract void OnDetach();

        #endregion
    }
}
