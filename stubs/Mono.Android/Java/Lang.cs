// Stand-in for Mono.Android (not served here): Java.Lang, the base of every Java peer (a handle that lives until disposed) and the Java exceptions the code catches.
using System;
using System.Threading;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        private static long _nextHandle;

        public Object()
        {
            Handle = new IntPtr(Interlocked.Increment(ref _nextHandle));
        }

        // Non-zero while the peer is alive; zero once disposed, as a disposed Java peer reports.
        public IntPtr Handle { get; private set; }

        public void Dispose()
        {
            if (Handle == IntPtr.Zero) return;
            Dispose(true);
            Handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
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
