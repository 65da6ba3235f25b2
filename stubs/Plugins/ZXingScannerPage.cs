// Stand-in for ZXing.Net.Mobile(.Forms): a scanner page that takes the code typed on the screen.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        readonly Entry codeEntry = new Entry { Placeholder = "Code" };

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
            var scanButton = new Button { Text = "Scan" };
            scanButton.Clicked += (sender, e) =>
            {
                // Unlike ZXing.Net.Mobile, which decodes camera frames, this reports the typed
                // text as a QR_CODE result and ignores the options' formats.
                if (IsScanning && !string.IsNullOrEmpty(codeEntry.Text))
                    OnScanResult?.Invoke(new Result(codeEntry.Text, null, null, BarcodeFormat.QR_CODE));
            };
            Content = new StackLayout { Children = { codeEntry, scanButton } };
        }

        public event Action<Result> OnScanResult;

        public bool IsScanning { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
