/*
 * Xamarin.Forms page code whose tap handler flips the AlarmEnabledToggle switch.
 */
using System;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class AlarmPage : ContentPage
    {
        public AlarmPage()
        {
            InitializeComponent();
        }

        private void HandleAlarmEnabled_Tapped(object sender, EventArgs e)
        {
            // Each tap inverts the current state, so two taps restore it.
            AlarmEnabledToggle.IsToggled = !AlarmEnabledToggle.IsToggled;
        }
    }
}
