/*
 * Code-behind for a settings page whose tap handlers move keyboard focus to a matching input field
 * or flip a consent switch.
 */
using System;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            // Must run before any handler fires, because it builds the named controls the handlers
            // use.
            InitializeComponent();
        }

        private void HandleZipcode_Tapped(object sender, EventArgs e)
        {
            ZipcodeField.Focus();
        }

        private void HandleHouseNr_Tapped(object sender, EventArgs e)
        {
            HouseNrField.Focus();
        }

        private void HandleWasteCard_Tapped(object sender, EventArgs e)
        {
            WasteCardField.Focus();
        }

        private void HandleAcceptProclaimer_Tapped(object sender, EventArgs e)
        {
            // Inverting the current state makes each tap flip the switch rather than only turn it
            // on.
            AcceptedProclaimerSwitch.IsToggled = !AcceptedProclaimerSwitch.IsToggled;
        }
    }
}
