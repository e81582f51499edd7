// Stand-in for ZXing.Net.Mobile.Forms (ZXingBarcodeImageView): a Xamarin.Forms Image whose
// BarcodeValue is encoded with ZXing.Net's writer into the bit matrix the platform would paint;
// Matrix keeps it so a text screen can show it.
using System;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(
            nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Changed);

        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(
            nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), propertyChanged: Changed,
            defaultValueCreator: _ => new EncodingOptions());

        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(
            nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), propertyChanged: Changed);

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        BitMatrix _matrix;
        string _encodedFor;

        /// <summary>
        /// The encoded barcode (true = dark module pixel), null while there is no value. Options
        /// changed in place (Width, Height, Margin ...) are picked up on the next read.
        /// </summary>
        public BitMatrix Matrix
        {
            get
            {
                if (_encodedFor != Key()) Encode();
                return _matrix;
            }
        }

        string Key()
        {
            var o = BarcodeOptions;
            return $"{BarcodeFormat}|{o?.Width}|{o?.Height}|{o?.Margin}|{o?.PureBarcode}|{BarcodeValue}";
        }

        void Encode()
        {
            _encodedFor = Key();
            _matrix = string.IsNullOrEmpty(BarcodeValue) ? null
                : new BarcodeWriterGeneric { Format = BarcodeFormat, Options = BarcodeOptions ?? new EncodingOptions() }.Encode(BarcodeValue);
            OnPropertyChanged(nameof(Matrix));
        }

        static void Changed(BindableObject view, object oldValue, object newValue) => ((ZXingBarcodeImageView)view).Encode();
    }
}
