/*
 * Backs a page that logs an analytics event with the region key each time it appears and closes
 * itself through CloseCommand.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using FreshMvvm;
using Microsoft.AppCenter.Analytics;
using Torrito.Mobile.Afvalapp.Helpers;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class ProclaimerPageModel : BasePageModel
    {
        /// <summary>
        /// Set while the pop is awaited; both the command's CanExecute and Close read it, so a
        /// repeated tap during the pop returns at once.
        /// </summary>
        private bool closing = false;
        private ICommand closeCommand;

        public ProclaimerPageModel()
        {
        }

        public ICommand CloseCommand => closeCommand ?? (closeCommand = new Command(Close, 
                                                    arg => !closing));

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            Analytics.TrackEvent(LogKeys.ProclaimerOpened, new Dictionary<string, string>() {
				{ "RegionKey", Settings.RegionKey }
			});
        }

        private async void Close(object obj)
        {
            if (closing) return;

            closing = true;
            // Pops this page as a modal with animation, returning no data to the caller.
            await CoreMethods.PopPageModel(null, true, true);
            closing = false;
        }
    }
}
