/*
 * Shows a title and message in labels from the view's XAML and forwards taps to a bindable
 * command. Title and Message push new text straight into the labels. OnTap wraps whichever Command
 * is current at the moment it runs.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PreferencesView : ContentView
	{
		string title;
		public string Title
		{
			get { return title; }
			set
			{
				if (String.Equals(title, value, StringComparison.Ordinal))
					return;

				title = value;
				OnPropertyChanged(nameof(Title));

				// The label is set directly rather than through a binding, and only when the text
				// really changes.
				TitleLabel.Text = value;
			}
		}

		string message;
		public string Message
		{
			get { return message; }
			set
			{
				if (String.Equals(message, value, StringComparison.Ordinal))
					return;

				message = value;
				OnPropertyChanged(nameof(Message));

				MessageLabel.Text = value;
			}
		}

		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create (nameof (Command), typeof(ICommand), typeof(PreferencesView), default (ICommand), BindingMode.OneWay);

		public ICommand Command {
			get => (ICommand)GetValue (CommandProperty);
			set {
				if (Equals (Command, value))
					return;

				SetValue (CommandProperty, value);
				// Tells bindings to re-read OnTap after Command changes.
				OnPropertyChanged (nameof (OnTap));

				OnPropertyChanged (nameof (Command));
			}
		}

		public static void Execute(ICommand command)
		{
			if (command == null)
				return;

			// The command gets a null parameter and is skipped when CanExecute returns false.
			if (command.CanExecute(null))
				command.Execute(null);
		}

		/// <summary>
		/// Each read builds a new wrapper. If Command is null, the tap does nothing.
		/// </summary>
		public Command OnTap => new Command(() => Execute(Command));

		public PreferencesView()
		{
			InitializeComponent();
		}
	}
}
