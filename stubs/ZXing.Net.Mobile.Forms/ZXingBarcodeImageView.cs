// Stand-in for ZXing.Net.Mobile.Forms: the barcode image view, which encodes its value with ZXing.Net so the phone can show the bars.
using System;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), propertyChanged: Encode);
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Encode);
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), propertyChanged: Encode);

        public string BarcodeValue { get => (string)GetValue(BarcodeValueProperty); set => SetValue(BarcodeValueProperty, value); }
        public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }
        public EncodingOptions BarcodeOptions { get => (EncodingOptions)GetValue(BarcodeOptionsProperty); set => SetValue(BarcodeOptionsProperty, value); }

        /// <summary>The encoded barcode, or null when the value can't be encoded in the format.</summary>
        public BitMatrix Matrix { get; private set; }

        /// <summary>
        /// Here the view encodes itself whenever a barcode property changes and keeps the result in
        /// Matrix. In ZXing.Net.Mobile.Forms the platform renderer draws the bars, and the view has
        /// no Matrix.
        /// </summary>
        static void Encode(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            view.Matrix = null;
            if (string.IsNullOrEmpty(view.BarcodeValue))
                return;
            try
            {
                var options = view.BarcodeOptions ?? new EncodingOptions();
                view.Matrix = new MultiFormatWriter().encode(view.BarcodeValue, view.BarcodeFormat, options.Width, options.Height, options.Hints);
            }
            catch (ArgumentException)
            {
            }
        }
    }
}
