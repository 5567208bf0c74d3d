using System;
using Xamarin.Forms.Platform.Android;

namespace ControllerApp.Droid.Effects
{
    /// <summary>
    /// Base of the project's platform effects. IsDisposed tells that the native view behind the effect has already
    /// been disposed (or there is none), so detaching must not touch it.
    /// </summary>
    public abstract class BaseEffect : PlatformEffect
    {
        protected bool IsDisposed => (Container ?? Control) is not { } view || view.Handle == IntPtr.Zero;
    }
}
