// Stand-in for Mono.Android's AndroidX bindings (not served here): AppCompat's AlertDialog and its Builder, bound like any Java class (their calls go through the stand-in VM to the Java side in JavaSide/AlertDialogs.cs).
using System;
using Android.Content;
using Android.Runtime;
using Java.Interop;
using Java.Lang;

namespace AndroidX.AppCompat.App
{
    /// <summary>
    /// Derives straight from Java.Lang.Object and binds no methods; in the AndroidX binding
    /// AlertDialog extends AppCompatDialog and so has Dismiss and the other dialog members.
    /// </summary>
    [Register("androidx/appcompat/app/AlertDialog", DoNotGenerateAcw = true)]
    public class AlertDialog : Java.Lang.Object
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers("androidx/appcompat/app/AlertDialog", typeof(AlertDialog));

        protected AlertDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers => _members;

        /// <summary>
        /// Only SetTitle, SetNegativeButton and Show are bound here; the AndroidX Builder also has
        /// SetMessage, SetPositiveButton and many more.
        /// </summary>
        [Register("androidx/appcompat/app/AlertDialog$Builder", DoNotGenerateAcw = true)]
        public class Builder : Java.Lang.Object
        {
            private static readonly JniPeerMembers _members = new XAPeerMembers("androidx/appcompat/app/AlertDialog$Builder", typeof(Builder));

            /// <summary>
            /// The only constructor here; the AndroidX binding also gives Builder a public
            /// constructor taking a Context.
            /// </summary>
            protected Builder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public override JniPeerMembers JniPeerMembers => _members;

            public virtual unsafe Builder SetTitle(ICharSequence title)
            {
                var native_title = CharSequence.ToLocalJniHandle(title);
                try
                {
                    var args = stackalloc JniArgumentValue[1];
                    args[0] = new JniArgumentValue(native_title);
                    var r = _members.InstanceMethods.InvokeVirtualObjectMethod("setTitle.(Ljava/lang/CharSequence;)Landroidx/appcompat/app/AlertDialog$Builder;", this, args);
                    return GetObject<Builder>(r.Handle, JniHandleOwnership.TransferLocalRef);
                }
                finally
                {
                    JNIEnv.DeleteLocalRef(native_title);
                }
            }

            public Builder SetTitle(string title)
            {
                var native_title = title == null ? null : new Java.Lang.String(title);
                var ret = SetTitle(native_title);
                native_title?.Dispose();
                return ret;
            }

            public unsafe Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                var native_text = JNIEnv.NewString(text);
                var listener = handler == null ? null : new DialogClickListener(handler);
                try
                {
                    var args = stackalloc JniArgumentValue[2];
                    args[0] = new JniArgumentValue(native_text);
                    args[1] = new JniArgumentValue(listener == null ? IntPtr.Zero : listener.Handle);
                    var r = _members.InstanceMethods.InvokeVirtualObjectMethod("setNegativeButton.(Ljava/lang/CharSequence;Landroid/content/DialogInterface$OnClickListener;)Landroidx/appcompat/app/AlertDialog$Builder;", this, args);
                    return GetObject<Builder>(r.Handle, JniHandleOwnership.TransferLocalRef);
                }
                finally
                {
                    JNIEnv.DeleteLocalRef(native_text);
                }
            }

            public virtual unsafe AlertDialog Show()
            {
                var r = _members.InstanceMethods.InvokeVirtualObjectMethod("show.()Landroidx/appcompat/app/AlertDialog;", this, null);
                return GetObject<AlertDialog>(r.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }
    }
}

namespace Android.Content
{
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    // The managed object that stands where Java expects a DialogInterface.OnClickListener; Java's onClick raises the handler.
    internal sealed class DialogClickListener : Java.Lang.Object
    {
        private static Delegate cb_onClick;
        private readonly EventHandler<DialogClickEventArgs> _handler;

        public DialogClickListener(EventHandler<DialogClickEventArgs> handler)
        {
            _handler = handler;
        }

        [Register("onClick", "(Landroid/content/DialogInterface;I)V", "GetOnClickHandler")]
        public void OnClick(Java.Lang.Object dialog, int which) => _handler(dialog, new DialogClickEventArgs(which));

        private static Delegate GetOnClickHandler() =>
            cb_onClick ??= JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr, int>(n_OnClick));

        private static void n_OnClick(IntPtr jnienv, IntPtr native__this, IntPtr native_dialog, int which)
        {
            var self = GetObject<DialogClickListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            self.OnClick(GetObject<Java.Lang.Object>(native_dialog, JniHandleOwnership.DoNotTransfer), which);
        }
    }
}

namespace AndroidX.Lifecycle
{
    [Register("androidx/lifecycle/LifecycleObserver")]
    public interface ILifecycleObserver : IJavaObject
    {
    }

    /// <summary>
    /// Empty here; the AndroidX binding's ILifecycleOwner has a Lifecycle property.
    /// </summary>
    [Register("androidx/lifecycle/LifecycleOwner")]
    public interface ILifecycleOwner : IJavaObject
    {
    }
}
