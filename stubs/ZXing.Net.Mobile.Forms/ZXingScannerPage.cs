// Stands in for ZXing.Net.Mobile.Forms' ZXingScannerPage: there is no camera, so Scan(text) is
// the camera reading a code; while IsScanning it raises OnScanResult off the UI thread, as the
// camera does.
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; } = true;

        public Task Scan(string text) => Task.Run(() =>
        {
            if (IsScanning)
            {
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
            }
        });
    }
}
