using ZXing.Mobile;

namespace ControllerApp.Interfaces
{
    /// <summary>
    /// Gives the platform's camera barcode scanner.
    /// </summary>
    public interface IBarcodeScannerProvider
    {
        MobileBarcodeScanner GetScanner();
    }
}
