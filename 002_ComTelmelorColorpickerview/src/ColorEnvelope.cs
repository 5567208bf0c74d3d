/*
 * Wraps the Java ColorEnvelope class so .NET code can read the colour it carries;
 * ColorPickerService receives one from the dialog's listener.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview {
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/ColorEnvelope", DoNotGenerateAcw=true)]
	public class ColorEnvelope : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/ColorEnvelope", typeof (ColorEnvelope));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected ColorEnvelope (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public virtual unsafe int Color {
			[Register ("getColor", "()I", "")]
			get {
				// Calls Java getColor as a virtual call on every read, so a Java subclass override
				// is used; the int is a packed ARGB colour.
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getColor.()I", this, null);
			}
		}
	}
}
