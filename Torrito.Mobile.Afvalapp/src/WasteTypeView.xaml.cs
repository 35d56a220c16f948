/*
 * A view with two labels: WasteTypes is a bindable property, and any change, from code or a
 * binding, copies the new text into WasteTypesLabel. Message is a plain field-backed property that
 * writes MessageLabel directly. Both labels come from the compiled XAML, so InitializeComponent
 * must run in the constructor before either property is set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WasteTypeView : ContentView
    {
        public static readonly BindableProperty WasteTypesProperty =
            BindableProperty.Create("WasteTypes", typeof(string), typeof(WasteTypeView), "",
            defaultBindingMode: BindingMode.OneWay, propertyChanged: WasteTypesPropertyChanged);

        public string WasteTypes
        {
            get
            {
                return (string)GetValue(WasteTypesProperty);
            }
            set
            {
                // Returning on an equal value avoids a redundant SetValue and change notification.
                if (WasteTypes == value)
                    return;

                SetValue(WasteTypesProperty, value);
                WasteTypesLabel.Text = value;
                OnPropertyChanged(nameof(WasteTypes));
            }
        }

        private static void WasteTypesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (WasteTypeView)bindable;
            // A null new value leaves the label's earlier text in place rather than clearing it.
            switch (newValue)
            {
                case null:
                    return;
            }

            control.WasteTypesLabel.Text = newValue.ToString();
        }


        string message;
        public string Message
        {
            get { return message; }
            set
            {
                // Message is not a bindable property, so only direct assignment updates
                // MessageLabel.
                if (message == value)
                    return;

                message = value;
                OnPropertyChanged(nameof(Message));
                MessageLabel.Text = value;
            }
        }

        public WasteTypeView()
        {
            InitializeComponent();
        }

    }
}
