#pragma warning disable 1591

namespace Torrito.Mobile.Afvalapp.Droid {
    public partial class Resource {

        public partial class Style {
            
            static Style() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }

        }
    }
}
