/*
 * Exposes a Java enum to managed code as a sealed peer class. Every member resolves through the
 * shared _members table, which names the Java class once and supplies its JNI type handle. ValueOf
 * and Values call the enum's static Java methods. The Always, Fade and Last properties read its
 * static fields. Each result arrives as a JNI local reference and is wrapped into a managed
 * FlagMode. No constant is cached on the managed side, so each property read performs a fresh JNI
 * field lookup.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview.Flag
{
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/flag/FlagMode", DoNotGenerateAcw=true)]
	public sealed class FlagMode : global::Java.Lang.Enum {

		/// <summary>
		/// Lookup table keyed by the JNI class name and this managed type. class_ref,
		/// ThresholdClass, ThresholdType and every static call below depend on it, so the string
		/// must match the Java class exactly or each call fails at runtime.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/flag/FlagMode", typeof (FlagMode));

		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java enum instance. The transfer argument
		/// decides whether this peer takes ownership of the reference.
		/// </summary>
		internal FlagMode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/telmelor/colorpickerview/flag/FlagMode;", "")]
		public static unsafe global::Com.Telmelor.Colorpickerview.Flag.FlagMode ValueOf (string name)
		{
			// The name becomes a JNI local string reference. The finally block deletes it even
			// when valueOf throws, as Java's valueOf does for a name that matches no constant.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/telmelor/colorpickerview/flag/FlagMode;", __args);
				// TransferLocalRef hands the returned local reference to the new peer, so it is
				// not deleted here.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagMode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		[global::Android.Runtime.Register ("values", "()[Lcom/telmelor/colorpickerview/flag/FlagMode;", "")]
		public static unsafe global::Com.Telmelor.Colorpickerview.Flag.FlagMode[] Values ()
		{
			// Java's values() returns a fresh array on each call. GetArray takes over that local
			// array reference and copies its elements into a managed FlagMode[], so changing the
			// result does not affect the enum.
			return (global::Com.Telmelor.Colorpickerview.Flag.FlagMode[]) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/telmelor/colorpickerview/flag/FlagMode;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Telmelor.Colorpickerview.Flag.FlagMode));
		}

		[global::Android.Runtime.Register ("ALWAYS")]
		public static new global::Com.Telmelor.Colorpickerview.Flag.FlagMode Always {
			// Each read performs a JNI static-field read and wraps the result. Fade and Last below
			// follow the same pattern with their own field names.
			get { return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagMode> (_members.StaticFields.GetObjectValue ("ALWAYS.Lcom/telmelor/colorpickerview/flag/FlagMode;").Handle, JniHandleOwnership.TransferLocalRef); }
		}

		[global::Android.Runtime.Register ("FADE")]
		public static new global::Com.Telmelor.Colorpickerview.Flag.FlagMode Fade {
			get { return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagMode> (_members.StaticFields.GetObjectValue ("FADE.Lcom/telmelor/colorpickerview/flag/FlagMode;").Handle, JniHandleOwnership.TransferLocalRef); }
		}

		[global::Android.Runtime.Register ("LAST")]
		public static new global::Com.Telmelor.Colorpickerview.Flag.FlagMode Last {
			get { return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagMode> (_members.StaticFields.GetObjectValue ("LAST.Lcom/telmelor/colorpickerview/flag/FlagMode;").Handle, JniHandleOwnership.TransferLocalRef); }
		}

	}
}
