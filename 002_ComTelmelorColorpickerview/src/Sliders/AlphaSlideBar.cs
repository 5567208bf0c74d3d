/*
 * Wraps the Java AlphaSlideBar slider, a subclass of AbstractSlider, for .NET. Each overridden
 * member forwards to the Java method of the same name through JNI, and the wrapper holds no
 * managed state of its own.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview.Sliders {
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/sliders/AlphaSlideBar", DoNotGenerateAcw=true)]
	public class AlphaSlideBar : global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider {
		/// <summary>
		/// Internal, so other types in the assembly can reuse the same member lookup for this Java
		/// class.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/sliders/AlphaSlideBar", typeof (AlphaSlideBar));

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
		/// Only builds a wrapper around an existing Java instance; it does not create a Java
		/// object.
		/// </summary>
		protected AlphaSlideBar (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register ("assembleColor", "()I", "")]
		public override unsafe int AssembleColor ()
		{
			// Returns the colour the Java side assembles, as an int.
			return _members.InstanceMethods.InvokeVirtualInt32Method ("assembleColor.()I", this, null);
		}

		[Register ("getAttrs", "(Landroid/util/AttributeSet;)V", "")]
		protected override unsafe void GetAttrs (global::Android.Util.IAttributeSet attrs)
		{
			// One JNI argument slot on the stack holds the attribute set's handle; a null set is
			// passed as a zero handle.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (attrs == null ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("getAttrs.(Landroid/util/AttributeSet;)V", this, __args);
		}

		[Register ("onInflateFinished", "()V", "")]
		public override unsafe void OnInflateFinished ()
		{
			// No arguments, so null is passed for the argument pointer.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("onInflateFinished.()V", this, null);
		}

		[Register ("updatePaint", "(Landroid/graphics/Paint;)V", "")]
		protected override unsafe void UpdatePaint (global::Android.Graphics.Paint colorPaint)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// Same pattern as GetAttrs: a null paint becomes a zero handle instead of throwing.
			__args [0] = new JniArgumentValue (colorPaint == null ? IntPtr.Zero : ((global::Java.Lang.Object) colorPaint).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("updatePaint.(Landroid/graphics/Paint;)V", this, __args);
		}
	}
}
