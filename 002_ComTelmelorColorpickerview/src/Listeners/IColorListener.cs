/*
 * Binds the Java ColorListener interface, whose onColorSelected takes an int and a boolean.
 * Because both arguments are primitives, neither direction needs reference wrapping for them. It
 * uses the same two-way pattern as the envelope listener. The invoker validates and wraps Java
 * implementations and caches their runtime class and the method ID. The handler factory lets
 * managed implementations receive calls from Java.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview.Listeners
{
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/listeners/ColorListener", DoNotGenerateAcw=true)]
	internal class IColorListenerInvoker : global::Java.Lang.Object, global::Com.Telmelor.Colorpickerview.Listeners.IColorListener {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/listeners/ColorListener", typeof (IColorListenerInvoker));

		/// <summary>
		/// Global reference to the wrapped object's runtime class. It is used for method lookup and
		/// as ThresholdClass, and is released in Dispose.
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

		public static global::Com.Telmelor.Colorpickerview.Listeners.IColorListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Listeners.IColorListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Rejects any handle whose object is not a ColorListener before a peer is built around
			// it.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.telmelor.colorpickerview.listeners.ColorListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The reference is cleared after deletion so repeated Dispose calls do not delete it
			// again.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IColorListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local class reference is converted to a global one and then freed, so the cached
			// class stays usable across JNI frames.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}
		static Delegate cb_onColorSelected_IZ;
#pragma warning disable 0169
		static Delegate GetOnColorSelected_IZHandler ()
		{
			if (cb_onColorSelected_IZ == null)
				cb_onColorSelected_IZ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, bool>) n_OnColorSelected_IZ);
			return cb_onColorSelected_IZ;
		}

		/// <summary>
		/// Both arguments arrive as JNI primitives and are forwarded unchanged to the managed
		/// implementation.
		/// </summary>
		static void n_OnColorSelected_IZ (IntPtr jnienv, IntPtr native__this, int p0, bool p1)
		{
			global::Com.Telmelor.Colorpickerview.Listeners.IColorListener __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Listeners.IColorListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnColorSelected (p0, p1);
		}
#pragma warning restore 0169

		IntPtr id_onColorSelected_IZ;
		public unsafe void OnColorSelected (int p0, bool p1)
		{
			// The method ID is resolved once per instance against the object's own class and
			// reused on later calls.
			if (id_onColorSelected_IZ == IntPtr.Zero)
				id_onColorSelected_IZ = JNIEnv.GetMethodID (class_ref, "onColorSelected", "(IZ)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			JNIEnv.CallVoidMethod (Handle, id_onColorSelected_IZ, __args);
		}

	}

	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/listeners/ColorListener", "", "Com.Telmelor.Colorpickerview.Listeners.IColorListenerInvoker")]
	public interface IColorListener : global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener {

		/// <summary>
		/// The handler string points the runtime at the invoker's factory and the assembly that
		/// contains it.
		/// </summary>
		[global::Android.Runtime.Register ("onColorSelected", "(IZ)V", "GetOnColorSelected_IZHandler:Com.Telmelor.Colorpickerview.Listeners.IColorListenerInvoker, PrisaTro.Xamarin.ColorPickerView")]
		void OnColorSelected (int p0, bool p1);

	}
}
