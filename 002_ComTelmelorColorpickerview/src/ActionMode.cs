/*
 * Exposes the Java enum com/telmelor/colorpickerview/ActionMode to .NET; its constant is read
 * through JNI from the Java class's static field each time it is asked for.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview {
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/ActionMode", DoNotGenerateAcw=true)]
	public sealed class ActionMode : global::Java.Lang.Enum {
		/// <summary>
		/// Member lookup for the Java class, shared by every JNI call this type makes.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/ActionMode", typeof (ActionMode));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object handle; transfer tells who owns the reference.
		/// </summary>
		internal ActionMode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register ("LAST")]
		public static global::Com.Telmelor.Colorpickerview.ActionMode Last {
			// Reads the static LAST field and wraps it, taking over the local reference the field
			// read returns.
			get { return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ActionMode> (_members.StaticFields.GetObjectValue ("LAST.Lcom/telmelor/colorpickerview/ActionMode;").Handle, JniHandleOwnership.TransferLocalRef); }
		}
	}
}
