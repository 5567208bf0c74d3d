/*
 * Android helpers for a TextView line-break mode and for reading the security type of a Wi-Fi scan
 * result. The Wi-Fi methods all work on the ScanResult.Capabilities text. GetScanResultSecurity
 * finds a matching mode name, IsWiFiProtected treats any result other than Open as protected, and
 * GetWiFiSecurity folds the result into the WiFiSecurity enum.
 */
using Android.Content;
using Android.Graphics;
using Android.Net.Wifi;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using ControllerApp.Models;
using Java.Lang;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using AndroidApp = Android.App.Application;

namespace ControllerApp.Droid.Helpers
{
    public static class AndroidHelpers
    {
	    public static void SetLineBreakMode(this TextView textView, Xamarin.Forms.LineBreakMode lineBreakMode)
        {
            // Defaults used by WordWrap, CharacterWrap and any unlisted mode: no line limit and
            // multi-line.
            var maxLines = int.MaxValue;
            var isSingleLine = false;

            switch (lineBreakMode)
            {
                case Xamarin.Forms.LineBreakMode.NoWrap:
                    maxLines = 1;
                    textView.Ellipsize = null;
                    break;
                case Xamarin.Forms.LineBreakMode.WordWrap:
                    textView.Ellipsize = null;
                    break;
                case Xamarin.Forms.LineBreakMode.CharacterWrap:
                    textView.Ellipsize = null;
                    break;
                case Xamarin.Forms.LineBreakMode.HeadTruncation:
                    maxLines = 1;
                    isSingleLine = true;
                    textView.Ellipsize = TextUtils.TruncateAt.Start;
                    break;
                case Xamarin.Forms.LineBreakMode.TailTruncation:
                    // Tail truncation limits text to one line but leaves single-line mode off,
                    // unlike head and middle truncation.
                    maxLines = 1;
                    textView.Ellipsize = TextUtils.TruncateAt.End;
                    break;
                case Xamarin.Forms.LineBreakMode.MiddleTruncation:
                    maxLines = 1;
                    isSingleLine = true;
                    textView.Ellipsize = TextUtils.TruncateAt.Middle;
		            break;
            }

            // SetMaxLines runs after SetSingleLine because SetSingleLine can change the line limit
            // itself, so the chosen maxLines is the one that stays.
            textView.SetSingleLine(isSingleLine);
            textView.SetMaxLines(maxLines);
        }

        public static string Wpa2 = "WPA2";
        public static string Wpa = "WPA";
        public static string Wep = "WEP";
        public static string Open = "Open";
        public static string WpaEap = "WPA-EAP";
        public static string Ieee8021X = "IEEE8021X";

        public static string GetScanResultSecurity(ScanResult scanResult) {
            var cap = scanResult.Capabilities;
            // The loop walks this array backwards, so later, longer names are tried before the
            // shorter names they contain.
            var securityModes = new[] { Wep, Wpa, Wpa2, WpaEap, Ieee8021X };

            // Matching ignores case. For example, "[WPA2-PSK-CCMP][ESS]" misses IEEE8021X and
            // WPA-EAP, then matches WPA2 before WPA is tried.
            for (var i = securityModes.Length - 1; i >= 0; i--) {
                if (cap.Contains(securityModes[i], StringComparison.OrdinalIgnoreCase)) {
                    return securityModes[i];
                }
            }

            return Open;
        }

        /// <summary>
        /// Only three results exist. WPA2 and WPA-EAP both contain "WPA" and map to WPA. A network
        /// labelled only IEEE8021X counts as protected but still returns Open here.
        /// </summary>
        public static WiFiSecurity GetWiFiSecurity(ScanResult scanResult)
        {
            if (!IsWiFiProtected(scanResult))
            {
                return WiFiSecurity.Open;
            }
            var cap = scanResult.Capabilities;
            // WEP is tested before WPA, so capabilities naming both report WEP.
            if (cap.Contains(Wep, StringComparison.OrdinalIgnoreCase))
            {
                return WiFiSecurity.WEP;
            }
            if (cap.Contains(Wpa, StringComparison.OrdinalIgnoreCase))
            {
                return WiFiSecurity.WPA;
            }
            return WiFiSecurity.Open;
        }

        public static bool IsWiFiProtected(ScanResult scanResult) {
            // Compares with the Open string, which GetScanResultSecurity returns only when no mode
            // name matched.
            return !Open.Equals(GetScanResultSecurity(scanResult));
        }
    }
}
