/*
 * Binds a Java interface with no methods that both ColorListener and ColorEnvelopeListener extend.
 * IColorPickerViewListenerInvoker wraps Java objects of that type after checking them, and holds a
 * global class reference that Dispose releases. IColorPickerViewListenerImplementor is a managed
 * object backed by its own Java class, created through that class's no-argument constructor.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview.Listeners
{
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/listeners/ColorPickerViewListener", DoNotGenerateAcw=true)]
	internal class IColorPickerViewListenerInvoker : global::Java.Lang.Object, global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/listeners/ColorPickerViewListener", typeof (IColorPickerViewListenerInvoker));

		/// <summary>
		/// Global reference to the wrapped object's runtime class, returned as ThresholdClass and
		/// released in Dispose.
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

		public static global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Throws InvalidCastException before construction when the object is not a
			// ColorPickerViewListener.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.telmelor.colorpickerview.listeners.ColorPickerViewListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The global reference is deleted at most once because the field is zeroed afterwards.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IColorPickerViewListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// Promotes the class reference to global so it survives beyond the current JNI frame,
			// then frees the local reference.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

	}

	/// <summary>
	/// Registered under its own Java class name rather than the interface's, so instances are
	/// backed by a concrete Java object.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/telmelor/colorpickerview/listeners/ColorPickerViewListenerImplementor")]
	internal sealed class IColorPickerViewListenerImplementor : global::Java.Lang.Object, global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener {

		/// <summary>
		/// StartCreateInstance allocates the Java object and hands its local reference to the base
		/// peer. FinishCreateInstance then runs the no-argument constructor on that handle.
		/// </summary>
		public IColorPickerViewListenerImplementor ()
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/telmelor/colorpickerview/listeners/ColorPickerViewListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
		}

		/// <summary>
		/// Always returns true, since the interface has no methods for an implementor to fill in.
		/// </summary>
		internal static bool __IsEmpty (IColorPickerViewListenerImplementor value)
		{
			return true;
		}
	}

	/// <summary>
	/// Extends IJavaObject and IJavaPeerable, so every implementation must be a Java peer with a
	/// handle.
	/// </summary>
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/listeners/ColorPickerViewListener", "", "Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListenerInvoker")]
	public interface IColorPickerViewListener : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {
	}
}
