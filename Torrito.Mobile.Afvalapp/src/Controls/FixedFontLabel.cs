/*
 * Label that carries a NamedSize as a bindable property, defaulting to NamedSize.Default; this
 * class only stores the value and does not itself apply it to the label's font.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Controls
{
    public class FixedFontLabel : Label
    {
        /// <summary>
        /// The typical font size.
        /// </summary>
        public static readonly BindableProperty FixedFontSizeProperty = BindableProperty.Create("FixedFontSize", typeof(NamedSize), typeof(Label), NamedSize.Default);

        /// <summary>
        /// Gets or Sets the font size.
        /// </summary>
        public NamedSize FixedFontSize
        {
            get { return (NamedSize)GetValue(FixedFontSizeProperty); }
            set
            {
                // Skips both the write and the notification when the value is unchanged.
                if (FixedFontSize == value)
                    return;
                SetValue(FixedFontSizeProperty, value);
                OnPropertyChanged("FixedFontSize");
            }
        }
    }
}
