/*
 * Binds a Java listener interface that extends ColorPickerViewListener and delivers a
 * ColorEnvelope and a boolean through onColorSelected. Managed implementations receive Java calls
 * through the handler factory named in the interface method's Register attribute; that factory
 * builds the n_ callback, which unwraps the JNI arguments and calls OnColorSelected. Java objects
 * implementing the interface are wrapped in IColorEnvelopeListenerInvoker. The invoker checks the
 * object's type on construction and holds a global reference to its runtime class. It caches the
 * method ID on the first call and releases the class reference in Dispose.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview.Listeners
{
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/listeners/ColorEnvelopeListener", DoNotGenerateAcw=true)]
	internal class IColorEnvelopeListenerInvoker : global::Java.Lang.Object, global::Com.Telmelor.Colorpickerview.Listeners.IColorEnvelopeListener {
		/// <summary>
		/// The static table is used here only to get the interface's class handle for the type
		/// check in Validate.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/listeners/ColorEnvelopeListener", typeof (IColorEnvelopeListenerInvoker));

		/// <summary>
		/// Global reference to the wrapped object's concrete runtime class, not the interface. It
		/// is used for GetMethodID and as ThresholdClass, is owned by this instance and is released
		/// in Dispose.
		/// </summary>
		IntPtr class_ref;

		static IntPtr java_class_ref {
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
				return class_ref;
			}
		}

		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		public static global::Com.Telmelor.Colorpickerview.Listeners.IColorEnvelopeListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Listeners.IColorEnvelopeListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Runs before the base constructor stores the handle. An object that does not
			// implement the interface throws InvalidCastException, naming its actual class, and no
			// peer is created.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.telmelor.colorpickerview.listeners.ColorEnvelopeListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Zeroing class_ref after deleting it prevents a second Dispose call from deleting the
			// same global reference twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IColorEnvelopeListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference. It is promoted to a global reference so it
			// outlives the current JNI frame, and the local reference is then freed.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}
		static Delegate cb_onColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_Z;
#pragma warning disable 0169
		static Delegate GetOnColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_ZHandler ()
		{
			if (cb_onColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_Z == null)
				cb_onColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, bool>) n_OnColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_Z);
			return cb_onColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_Z;
		}

		static void n_OnColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, bool p1)
		{
			// The Java this is mapped back to the managed implementation that registered for this
			// callback, without taking ownership.
			global::Com.Telmelor.Colorpickerview.Listeners.IColorEnvelopeListener __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Listeners.IColorEnvelopeListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Telmelor.Colorpickerview.ColorEnvelope p0 = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorEnvelope> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnColorSelected (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance cache of the method ID. It is looked up against class_ref on the first call
		/// and stays valid while class_ref is held.
		/// </summary>
		IntPtr id_onColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_Z;
		public unsafe void OnColorSelected (global::Com.Telmelor.Colorpickerview.ColorEnvelope p0, bool p1)
		{
			if (id_onColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_Z == IntPtr.Zero)
				id_onColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_Z = JNIEnv.GetMethodID (class_ref, "onColorSelected", "(Lcom/telmelor/colorpickerview/ColorEnvelope;Z)V");
			JValue* __args = stackalloc JValue [2];
			// A null envelope is passed as a null reference, and the boolean is passed by value.
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : p0.Handle);
			__args [1] = new JValue (p1);
			JNIEnv.CallVoidMethod (Handle, id_onColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_Z, __args);
		}

	}

	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/listeners/ColorEnvelopeListener", "", "Com.Telmelor.Colorpickerview.Listeners.IColorEnvelopeListenerInvoker")]
	public interface IColorEnvelopeListener : global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener {

		/// <summary>
		/// The handler string names the invoker type and its assembly. That is where the runtime
		/// looks for the handler factory when it registers a managed implementation.
		/// </summary>
		[global::Android.Runtime.Register ("onColorSelected", "(Lcom/telmelor/colorpickerview/ColorEnvelope;Z)V", "GetOnColorSelected_Lcom_telmelor_colorpickerview_ColorEnvelope_ZHandler:Com.Telmelor.Colorpickerview.Listeners.IColorEnvelopeListenerInvoker, PrisaTro.Xamarin.ColorPickerView")]
		void OnColorSelected (global::Com.Telmelor.Colorpickerview.ColorEnvelope p0, bool p1);

	}
}
