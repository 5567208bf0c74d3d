// Stand-in for ZXing.Net.Mobile (not served here): the camera scanner; Scan() asks the screen (console) for the QR code's text.
using System;
using System.Threading.Tasks;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public string TopText { get; set; }
        public string BottomText { get; set; }

        public Task<Result> Scan()
        {
            // Read off the UI thread so the app keeps running while the "camera" is open.
            return Task.Run(() =>
            {
                if (!string.IsNullOrEmpty(TopText)) Console.WriteLine("[scan] " + TopText);
                if (!string.IsNullOrEmpty(BottomText)) Console.WriteLine("[scan] " + BottomText);
                Console.WriteLine("[scan] type the QR text (empty = cancel):");
                var text = Console.In.ReadLine();
                if (string.IsNullOrEmpty(text)) return null;
                return new Result(text, null, null, BarcodeFormat.QR_CODE);
            });
        }
    }
}
