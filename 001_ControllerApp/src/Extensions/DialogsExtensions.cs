/*
 * Builds Acr.UserDialogs toast settings for error, validation and success messages and shows them.
 * Colors come from the current application's resource dictionary; when a key is missing, the toast
 * keeps the library's default colors. Each Show method builds a config with the matching factory
 * and returns the disposable handle from Toast.
 */
using System;
using Acr.UserDialogs;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace ControllerApp.Extensions
{
    /// <summary>
    /// UserDialogs extensions
    /// </summary>
    public static class DialogsExtensions
    {
        /// <summary>
        /// Lets callers pass a fixed longer duration; none of the factories here use it unless it
        /// is passed in.
        /// </summary>
        public static readonly TimeSpan LongDuration = TimeSpan.FromSeconds(4);

        /// <summary>
        /// Settable app-wide, and read on each SuccessToast call that has no duration argument.
        /// </summary>
        public static TimeSpan SuccessDuration { get; set; } = TimeSpan.FromSeconds(1.5);

        /// <summary>
        /// Same as ErrorToast: it uses the "ErrorColor" resource and the library's default
        /// duration.
        /// </summary>
        public static ToastConfig ValidationToast(string msg, TimeSpan? duration = null)
        {
            // Application.Current must already be set; a resource under this key that is not a
            // Xamarin.Forms.Color makes the cast below throw InvalidCastException.
            if (Application.Current.Resources.TryGetValue("ErrorColor", out object errorColor))
            {
                var config = new ToastConfig(msg);
                // The color is converted to System.Drawing and rebuilt with its own alpha, so the
                // resource's transparency is kept.
                config.BackgroundColor = Color.FromArgb(alpha: ((Xamarin.Forms.Color)errorColor).ToSdColor().A,
                    baseColor: ((Xamarin.Forms.Color)errorColor).ToSdColor());
                config.MessageTextColor = Color.FromArgb(alpha: Xamarin.Forms.Color.White.ToSdColor().A,
                    baseColor: Xamarin.Forms.Color.White.ToSdColor());
                config.Duration = duration ?? ToastConfig.DefaultDuration;
                return config;
            }
            else
            {
                // With no color resource, only the message and duration are set, so the library's
                // default colors apply.
                var config = new ToastConfig(msg);
                config.Duration = duration ?? ToastConfig.DefaultDuration;
                return config;
            }
        }

        public static ToastConfig ErrorToast(string msg, TimeSpan? duration = null)
        {
            if (Application.Current.Resources.TryGetValue("ErrorColor", out object errorColor))
            {
                var config = new ToastConfig(msg);
                config.BackgroundColor = Color.FromArgb(alpha: ((Xamarin.Forms.Color)errorColor).ToSdColor().A,
                    baseColor: ((Xamarin.Forms.Color)errorColor).ToSdColor());
                config.MessageTextColor = Color.FromArgb(alpha: Xamarin.Forms.Color.White.ToSdColor().A,
                    baseColor: Xamarin.Forms.Color.White.ToSdColor());
                config.Duration = duration ?? ToastConfig.DefaultDuration;
                return config;
            }
            else
            {
                var config = new ToastConfig(msg);
                config.Duration = duration ?? ToastConfig.DefaultDuration;
                return config;
            }
        }

        public static ToastConfig SuccessToast(string msg, TimeSpan? duration = null)
        {
            // Only the background is set here; the text keeps the library's default color, unlike
            // the error toast.
            if (Application.Current.Resources.TryGetValue("SuccessToastColor", out object successToastColor))
            {
                var config = new ToastConfig(msg);
                config.BackgroundColor = Color.FromArgb(alpha: ((Xamarin.Forms.Color)successToastColor).ToSdColor().A,
                    baseColor: ((Xamarin.Forms.Color)successToastColor).ToSdColor());
                // Success toasts fall back to SuccessDuration and not to the library default.
                config.Duration = duration ?? SuccessDuration;
                return config;
            }
            else
            {
                ToastConfig config = new ToastConfig(msg);
                config.Duration = duration ?? SuccessDuration;
                return config;
            }
        }

        /// <summary>
        /// Returns the handle from Toast so the caller can hold on to the shown toast.
        /// </summary>
        public static IDisposable ShowErrorToast(this IUserDialogs dialogs, string msg, TimeSpan? duration = null)
        {
            ToastConfig toastConfig = ErrorToast(msg, duration);
            return dialogs.Toast(toastConfig);
        }

        public static IDisposable ShowSuccessToast(this IUserDialogs dialogs, string msg, TimeSpan? duration = null)
        {
            ToastConfig toastConfig = SuccessToast(msg, duration);
            return dialogs.Toast(toastConfig);
        }

        public static IDisposable ShowValidationToast(this IUserDialogs dialogs, string msg, TimeSpan? duration = null)
        {
            ToastConfig toastConfig = ValidationToast(msg, duration);
            return dialogs.Toast(toastConfig);
        }
    }
}
