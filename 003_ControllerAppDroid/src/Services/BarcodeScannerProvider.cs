using ControllerApp.Interfaces;
using ZXing.Mobile;

namespace ControllerApp.Droid.Services
{
    /// <summary>
    /// Gives a new camera barcode scanner for each scan.
    /// </summary>
    public class BarcodeScannerProvider : IBarcodeScannerProvider
    {
        public MobileBarcodeScanner GetScanner()
        {
            return new MobileBarcodeScanner();
        }
    }
}
