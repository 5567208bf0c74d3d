// Stand-in for Mono.Android (not served here): Java.Lang, the base of every Java peer (a reference into the stand-in VM that lives until disposed), strings, enums and the Java exceptions the code catches.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    // A Java object's managed peer: it holds a reference (Handle) to its object in the stand-in VM (Java.Interop.JavaVm) until disposed.
    public class Object : IJavaObject, IJavaPeerable, IDisposable
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        // An object created in managed code: it is its own Java object.
        public Object()
        {
            Handle = JavaVm.NewPeerRef(this);
        }

        // Wraps the Java object a reference points at; transfer says whether this peer takes over that reference.
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            SetHandle(handle, transfer);
        }

        // Non-zero while the peer is alive; zero once disposed, as a disposed Java peer reports.
        public IntPtr Handle { get; private set; }

        public virtual JniPeerMembers JniPeerMembers => _members;

        public JniObjectReference PeerReference => new JniObjectReference(Handle);

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            Handle = JavaVm.Adopt(this, value, transfer);
        }

        // The managed peer of the Java object a reference points at: its existing peer, or a new wrapper of type T.
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject =>
            (T)GetObject(handle, transfer, typeof(T));

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject =>
            GetObject<T>(handle, transfer);

        internal static IJavaObject GetObject(IntPtr handle, JniHandleOwnership transfer, Type type) =>
            (IJavaObject)JavaVm.GetObject(handle, transfer, type);

        public void Dispose()
        {
            if (Handle == IntPtr.Zero) return;
            Dispose(true);
            JavaVm.Release(this, Handle);
            Handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        // A peer collected without Dispose gives its reference back.
        ~Object()
        {
            if (Handle != IntPtr.Zero) JavaVm.DeleteRef(Handle);
        }
    }

    public interface ICharSequence : IJavaObject
    {
    }

    public sealed class String : Object, ICharSequence
    {
        public String(string value) : base(JavaVm.ToRef(value ?? throw new ArgumentNullException(nameof(value))), JniHandleOwnership.TransferLocalRef)
        {
        }

        internal String(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override string ToString() => (string)JavaVm.Target(Handle);
    }

    public abstract class Enum : Object
    {
        protected Enum(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception innerException) : base(message, innerException) { }
    }

    public class RuntimeException : Throwable
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException(string message) : base(message) { }
    }

    public class NoSuchMethodError : Throwable
    {
        public NoSuchMethodError(string message) : base(message) { }
    }

    public class NoClassDefFoundError : Throwable
    {
        public NoClassDefFoundError(string message) : base(message) { }
    }

    public sealed class Integer : Object
    {
        public static string ToString(int i) => i.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Throwable
    {
        public IOException(string message) : base(message) { }
        public IOException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
