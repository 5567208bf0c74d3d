/*
 * Exposes a Java slider view class derived from AbstractSlider to managed code through JNI. Four
 * constructors mirror the usual Android view constructor chain: each creates the Java object for
 * the runtime type and binds this wrapper to it before the Java constructor runs. Four overridden
 * members forward to the Java implementation through a static peer-members table. Matching
 * callbacks let Java reach managed overrides of those members through lazily created delegates.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview.Sliders
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='BrightnessSlideBar']"
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/sliders/BrightnessSlideBar", DoNotGenerateAcw=true)]
	public class BrightnessSlideBar : global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider {
		/// <summary>
		/// A separate table from AbstractSlider's, built for this Java class name, so the calls
		/// below resolve this class's own methods.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/sliders/BrightnessSlideBar", typeof (BrightnessSlideBar));

		/// <summary>
		/// Hides the inherited class_ref, so readers through this type get the slider's Java class
		/// reference.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Exposes this type's table to base-class machinery in place of AbstractSlider's.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Gives the base object this binding's Java class handle and, below, its managed type,
		/// both read from the shared table.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java slider, as the callbacks below do; no Java object is created.
		/// </summary>
		protected BrightnessSlideBar (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='BrightnessSlideBar']/constructor[@name='BrightnessSlideBar' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public BrightnessSlideBar (global::Android.Content.Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Each constructor returns early if a peer was already bound before its body ran, so
			// no second Java view is made.
			if (Handle != IntPtr.Zero)
				return;

			unsafe {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is sent as a Java null reference rather than throwing on this
				// side.
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Creates the Java view for GetType() and binds it before the Java constructor
				// runs, so callbacks made during construction find this wrapper.
				SetHandle (
						_members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args).Handle,
						JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='BrightnessSlideBar']/constructor[@name='BrightnessSlideBar' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet']]"
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public BrightnessSlideBar (global::Android.Content.Context context, global::Android.Util.IAttributeSet? attrs) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			unsafe {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// attrs is nullable; a missing attribute set reaches Java as null.
				__args [1] = new JniArgumentValue (attrs == null ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
				SetHandle (
						_members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", GetType (), __args).Handle,
						JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='BrightnessSlideBar']/constructor[@name='BrightnessSlideBar' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet'] and parameter[3][@type='int']]"
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
		public BrightnessSlideBar (global::Android.Content.Context context, global::Android.Util.IAttributeSet? attrs, int defStyleAttr) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			unsafe {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (attrs == null ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
				__args [2] = new JniArgumentValue (defStyleAttr);
				SetHandle (
						_members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", GetType (), __args).Handle,
						JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", this, __args);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='BrightnessSlideBar']/constructor[@name='BrightnessSlideBar' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;II)V", "")]
		public BrightnessSlideBar (global::Android.Content.Context context, global::Android.Util.IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			unsafe {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (attrs == null ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
				__args [2] = new JniArgumentValue (defStyleAttr);
				// Both style ints follow the two references, in the order the II signature
				// expects.
				__args [3] = new JniArgumentValue (defStyleRes);
				SetHandle (
						_members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;II)V", GetType (), __args).Handle,
						JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;II)V", this, __args);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Cached delegate for assembleColor; it stays null until GetAssembleColorHandler first
		/// runs.
		/// </summary>
		static Delegate cb_assembleColor;
#pragma warning restore 0169

		/// <summary>
		/// Entry point when Java calls assembleColor. It resolves the wrapper without taking
		/// ownership and returns the virtual AssembleColor, so a managed override supplies the int.
		/// </summary>
		static int n_AssembleColor (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AssembleColor ();
		}

#pragma warning disable 0169
		static Delegate cb_getAttrs_Landroid_util_AttributeSet_;
#pragma warning restore 0169

		/// <summary>
		/// Resolves both the slider and the attribute set; a null set comes through as null and is
		/// passed on.
		/// </summary>
		static void n_GetAttrs_Landroid_util_AttributeSet_ (IntPtr jnienv, IntPtr native__this, IntPtr native_attrs)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Util.IAttributeSet? attrs = global::Java.Lang.Object.GetObject<global::Android.Util.IAttributeSet> (native_attrs, JniHandleOwnership.DoNotTransfer);
			__this.GetAttrs (attrs!);
		}

#pragma warning disable 0169
		static Delegate cb_onInflateFinished;
#pragma warning restore 0169

		/// <summary>
		/// Takes no arguments beyond the object, so only the slider wrapper is resolved before
		/// OnInflateFinished runs.
		/// </summary>
		static void n_OnInflateFinished (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnInflateFinished ();
		}

#pragma warning disable 0169
		static Delegate cb_updatePaint_Landroid_graphics_Paint_;
#pragma warning restore 0169

		/// <summary>
		/// The Paint reference stays owned by the Java caller; a managed override receives a
		/// wrapper for the same Java paint.
		/// </summary>
		static void n_UpdatePaint_Landroid_graphics_Paint_ (IntPtr jnienv, IntPtr native__this, IntPtr native_colorPaint)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Paint? colorPaint = global::Java.Lang.Object.GetObject<global::Android.Graphics.Paint> (native_colorPaint, JniHandleOwnership.DoNotTransfer);
			__this.UpdatePaint (colorPaint!);
		}

		/// <summary>
		/// Named in the Register attribute on AssembleColor. It builds the delegate once and
		/// returns the cached one afterwards.
		/// </summary>
		static Delegate? GetAssembleColorHandler ()
		{
			if (cb_assembleColor == null)
				cb_assembleColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_AssembleColor);
			return cb_assembleColor;
		}

		/// <summary>
		/// Lazily builds the getAttrs delegate; the three-pointer Action type matches n_GetAttrs.
		/// </summary>
		static Delegate? GetGetAttrs_Landroid_util_AttributeSet_Handler ()
		{
			if (cb_getAttrs_Landroid_util_AttributeSet_ == null)
				cb_getAttrs_Landroid_util_AttributeSet_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_GetAttrs_Landroid_util_AttributeSet_);
			return cb_getAttrs_Landroid_util_AttributeSet_;
		}

		/// <summary>
		/// Lazily builds the onInflateFinished delegate; only the environment and object pointers
		/// are passed.
		/// </summary>
		static Delegate? GetOnInflateFinishedHandler ()
		{
			if (cb_onInflateFinished == null)
				cb_onInflateFinished = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnInflateFinished);
			return cb_onInflateFinished;
		}

		/// <summary>
		/// Lazily builds the updatePaint delegate; the paint arrives as a pointer.
		/// </summary>
		static Delegate? GetUpdatePaint_Landroid_graphics_Paint_Handler ()
		{
			if (cb_updatePaint_Landroid_graphics_Paint_ == null)
				cb_updatePaint_Landroid_graphics_Paint_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_UpdatePaint_Landroid_graphics_Paint_);
			return cb_updatePaint_Landroid_graphics_Paint_;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='BrightnessSlideBar']/method[@name='assembleColor' and count(parameter)=0]"
		[Register ("assembleColor", "()I", "GetAssembleColorHandler")]
		public override unsafe int AssembleColor ()
		{
			// Calls the Java assembleColor on this peer and returns its int unchanged.
			const string __id = "assembleColor.()I";
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='BrightnessSlideBar']/method[@name='getAttrs' and count(parameter)=1 and parameter[1][@type='android.util.AttributeSet']]"
		[Register ("getAttrs", "(Landroid/util/AttributeSet;)V", "GetGetAttrs_Landroid_util_AttributeSet_Handler")]
		protected override unsafe void GetAttrs (global::Android.Util.IAttributeSet? attrs)
		{
			const string __id = "getAttrs.(Landroid/util/AttributeSet;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null attribute set becomes IntPtr.Zero for Java.
			__args [0] = new JniArgumentValue (attrs == null ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='BrightnessSlideBar']/method[@name='onInflateFinished' and count(parameter)=0]"
		[Register ("onInflateFinished", "()V", "GetOnInflateFinishedHandler")]
		public override unsafe void OnInflateFinished ()
		{
			const string __id = "onInflateFinished.()V";
			// No arguments, so null stands in for the argument block.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='BrightnessSlideBar']/method[@name='updatePaint' and count(parameter)=1 and parameter[1][@type='android.graphics.Paint']]"
		[Register ("updatePaint", "(Landroid/graphics/Paint;)V", "GetUpdatePaint_Landroid_graphics_Paint_Handler")]
		protected override unsafe void UpdatePaint (global::Android.Graphics.Paint? colorPaint)
		{
			const string __id = "updatePaint.(Landroid/graphics/Paint;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null paint is sent as a Java null reference; otherwise its handle is passed.
			__args [0] = new JniArgumentValue (colorPaint == null ? IntPtr.Zero : ((global::Java.Lang.Object) colorPaint).Handle);
			// Calls the Java updatePaint on this peer.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}
	}
}
