// Stand-in for FreshMvvm's FreshBasePageModel: the page model base that pages bind to and navigate through.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Navigation of this page model, set when its page is resolved.</summary>
        public IPageModelCoreMethods CoreMethods { get; set; }

        /// <summary>The navigation container this page model's page lives in.</summary>
        internal IFreshNavigationService NavigationService { get; set; }

        /// <summary>The page model that pushed this one; it receives ReverseInit when this one pops.</summary>
        internal FreshBasePageModel PreviousPageModel { get; set; }

        /// <summary>Called with the data handed to the push, before the page binds to the model.</summary>
        public virtual void Init(object initData) { }

        /// <summary>Called with the data that the page model above hands back when it pops.</summary>
        public virtual void ReverseInit(object returnedData) { }

        protected virtual void ViewIsAppearing(object sender, EventArgs e) { }

        protected virtual void ViewIsDisappearing(object sender, EventArgs e) { }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void WireEvents(Page page)
        {
            page.Appearing += (sender, e) => ViewIsAppearing(sender, e);
            page.Disappearing += (sender, e) => ViewIsDisappearing(sender, e);
        }
    }
}
