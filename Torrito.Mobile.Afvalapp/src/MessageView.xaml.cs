/*
 * Content view showing a title and a message; each property setter stores the string, raises a
 * change notification, then copies it into its label.
 */
using System;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class MessageView : ContentView {
		string title;
		public string Title { 
			get { return title; }
			set {
				// Ordinal comparison skips the notification and label update when the value is
				// unchanged, including null to null.
				if (string.Equals (title, value, StringComparison.Ordinal)) {
					return;
				}
				title = value;
				OnPropertyChanged (nameof (Title));
				TitleLabel.Text = value;
			}
		}

		string message;
		public string Message { 
			get { return message; }
			set {
				if (string.Equals (message, value, StringComparison.Ordinal)) {
					return;
				}
				message = value;
				OnPropertyChanged (nameof (Message));
				MessageLabel.Text = value;
			}
		}

		public MessageView() {
			InitializeComponent();
		}
	}
}
