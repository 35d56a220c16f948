/*
 * A table cell that shows a description label and a value text, can hide its content, and runs a
 * bound command when its content is tapped. Each bindable property copies its value into an
 * element from the XAML, either in a property-changed callback or in the property setter. The
 * property-changing callbacks pass binding updates through those setters. Tap handling is wired
 * only if the cell is enabled when it is built; later IsEnabled changes update style, margin and
 * colour.
 */
using System;
using System.Windows.Input;
using Torrito.Mobile.Afvalapp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ListPickerCell : AccessoryCell {
		/// <summary>
		/// Hiding is inverted onto CellContent: IsHidden true sets IsVisible false, for bound as
		/// well as direct changes.
		/// </summary>
		public static readonly BindableProperty IsHiddenProperty = BindableProperty.Create ("IsHidden", typeof(bool), typeof(ListPickerCell), false, BindingMode.TwoWay,
			propertyChanged: (bindable, oldValue, newValue) => {
				((ListPickerCell)bindable).CellContent.IsVisible = !(bool)newValue;
			});

		public bool IsHidden {
			get { return (bool)GetValue (IsHiddenProperty); }
			set {
				// Returning on an equal value skips the redundant SetValue and change
				// notification.
				if (IsHidden == value)
					return;
				SetValue (IsHiddenProperty, value);
				CellContent.IsVisible = !value;
				OnPropertyChanged ("IsHidden");
			}
		}

		public static readonly BindableProperty CellClickedCommandProperty = BindableProperty.Create ("CellClickedCommand", typeof(ICommand), typeof(ListPickerCell), null, BindingMode.TwoWay,
			propertyChanging: (bindable, oldValue, newValue) => ((ListPickerCell)bindable).CellClickedCommand = (ICommand)newValue);

		public ICommand CellClickedCommand {
			get { return (ICommand)GetValue (CellClickedCommandProperty); }
			set {
				if (Equals (CellClickedCommand, value)) {
					return;
				}

				SetValue (CellClickedCommandProperty, value);
				OnPropertyChanged ("CellClickedCommand");
			}
		}

		/// <summary>
		/// Any non-null new value is converted with ToString, while null stays null.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create ("Text", typeof(string), typeof(ListPickerCell), string.Empty, BindingMode.TwoWay,
			propertyChanging: (bindable, oldValue, newValue) => ((ListPickerCell)bindable).Text = newValue != null ? newValue.ToString () : null);

		public string Text {
			get { return (string)GetValue (TextProperty); }
			set {
				if (string.Equals (Text, value, StringComparison.Ordinal)) {
					return;
				}

				SetValue (TextProperty, value);
				// TextLabel shows Text, while DescriptionLabel shows Label.
				TextLabel.Text = value;
				OnPropertyChanged ("Text");
			}
		}

		public static readonly BindableProperty LabelProperty = BindableProperty.Create ("Label", typeof(string), typeof(ListPickerCell), string.Empty, BindingMode.TwoWay,
			propertyChanging: (bindable, oldValue, newValue) => ((ListPickerCell)bindable).Label = (string)newValue);

		public string Label {
			get { return (string)GetValue (LabelProperty); }
			set {
				if (string.Equals (Label, value, StringComparison.Ordinal)) {
					return;
				}

				SetValue (LabelProperty, value);
				DescriptionLabel.Text = value;
				OnPropertyChanged ("Label");
			}
		}

		public ListPickerCell ()
		{
			InitializeComponent ();
			// IsEnabled is read once here, so a cell disabled at construction never gets a tap
			// recognizer.
			StyleId = IsEnabled ? "disclosure" : string.Empty;
			if (IsEnabled) {
				var cellClicked = new TapGestureRecognizer ();
				cellClicked.Tapped += (s, e) => {
					// A missing command or one whose CanExecute(null) is false makes the tap do
					// nothing.
					if (CellClickedCommand != null && CellClickedCommand.CanExecute (null)) {
						CellClickedCommand.Execute (null);
					}
				};
				// The command is bound by path from the cell's BindingContext.
				SetBinding(CellClickedCommandProperty, new Binding("CellClickedCommand"));
				CellContent.GestureRecognizers.Add (cellClicked);
			}
		}

		protected override void OnPropertyChanged (string propertyName = null)
		{
			if(propertyName == "IsEnabled"){
				StyleId = IsEnabled ? "disclosure" : string.Empty;
				if(Device.RuntimePlatform == Device.iOS){ 
					// On iOS, a disabled cell gives the text label a 24-unit right margin.
					TextLabel.Margin = IsEnabled ? new Thickness(0,0,0,0) : new Thickness(0, 0, 24,0);
				}

				// Enabled cells take their colour from the PrimaryDarkTextColor resource, which
				// must exist; disabled cells use grey (143,143,143).
				DescriptionLabel.TextColor = (IsEnabled) ? (Color)Application.Current.Resources["PrimaryDarkTextColor"] : Color.FromRgb(143, 143, 143);
			}
			base.OnPropertyChanged (propertyName);
		}
	}
}
