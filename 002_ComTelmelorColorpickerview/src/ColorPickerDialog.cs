/*
 * Lets .NET code drive a Java color picker dialog and its builder by forwarding each call through
 * JNI to the Java class named in its Register attribute. Each managed method packs its arguments
 * into a stack-allocated JniArgumentValue array, calls the Java method by its JNI signature
 * through the class's static JniPeerMembers, and wraps the returned reference as a managed object.
 * In the other direction, every virtual Builder method has a static n_ callback and a handler that
 * builds and caches its delegate, so that Java calls reach a managed override. Builder setters
 * return a Builder, so calls can be chained.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog']"
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/ColorPickerDialog", DoNotGenerateAcw=true)]
	public class ColorPickerDialog : global::AndroidX.AppCompat.App.AlertDialog {
		/// <summary>
		/// Returns the JNI class handle held by _members; the new modifier hides the AlertDialog
		/// member of the same name, so code that names this type gets this Java class rather than
		/// the base one.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the base peer code this class's members, so lookups of Java methods and fields
		/// resolve against this Java class and not the AlertDialog base.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}


		/// <summary>
		/// Java class handle that the base peer code compares against, paired with ThresholdType
		/// below; both come from the same _members instance.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed type bound to the Java class by _members, used with ThresholdClass above.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer says whether this wrapper takes over
		/// the reference or leaves it with the caller.
		/// </summary>
		protected ColorPickerDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog']/constructor[@name='ColorPickerDialog' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe ColorPickerDialog (global::Android.Content.Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means a Java object is already attached to this peer, and creating
			// a second one would leave one of the two unbound, so the constructor stops here.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// One slot for the Context; a null context is passed as IntPtr.Zero, which Java
			// receives as null.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			// The signature string picks the one-argument Java constructor, and the runtime type
			// of this object is passed along with the arguments.
			global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
			// The new local reference becomes the peer's own handle before FinishCreateInstance
			// runs, so the Java object is already bound to this instance when construction
			// completes.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
		}

		/// <summary>
		/// Holds the Java class name and the managed type; every call, property and constructor in
		/// this class goes through this one instance.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/ColorPickerDialog", typeof (ColorPickerDialog));
		// Metadata.xml XPath class reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog.Builder']"
		[global::Android.Runtime.Register ("com/telmelor/colorpickerview/ColorPickerDialog$Builder", DoNotGenerateAcw=true)]
		public class Builder : global::AndroidX.AppCompat.App.AlertDialog.Builder {
			/// <summary>
			/// Cached delegate for Java callbacks into the ColorPickerView getter, built on the
			/// first request to GetGetColorPickerViewHandler.
			/// </summary>
			static Delegate cb_getColorPickerView;
			/// <summary>
			/// Reads the view from the Java builder. The .NET type is ColorPickerViewDotNet, while
			/// the JNI signature returns com/telmelor/colorpickerview/ColorPickerView.
			/// </summary>
			public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet ColorPickerView {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog.Builder']/method[@name='getColorPickerView' and count(parameter)=0]"
				[Register ("getColorPickerView", "()Lcom/telmelor/colorpickerview/ColorPickerView;", "GetGetColorPickerViewHandler")]
				get {
					const string __id = "getColorPickerView.()Lcom/telmelor/colorpickerview/ColorPickerView;";
					
					// The getter takes no parameters, so no argument array is passed; the call is
					// virtual, so an override on the Java side is the one that runs.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// TransferLocalRef gives the returned local reference to the wrapper, and a
					// Java null comes back as null.
					return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Named in the Register attribute above; it hands the runtime the cached delegate and
			/// builds it on the first call.
			/// </summary>
			static Delegate GetGetColorPickerViewHandler ()
			{
				if (cb_getColorPickerView == null)
					cb_getColorPickerView = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr> (n_GetColorPickerView));
				return cb_getColorPickerView;
			}

			/// <summary>
			/// Entry point when Java calls the getter. The peer is looked up with DoNotTransfer
			/// because Java still owns native__this, and reading the virtual property lets a
			/// managed override supply the result.
			/// </summary>
			static IntPtr n_GetColorPickerView (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Java expects a local reference it can own, so a new one is made for the returned
				// view; a null view is returned to Java as null.
				return JNIEnv.ToLocalJniHandle (__this.ColorPickerView);
			}

			/// <summary>
			/// Cached delegate for the attachAlphaSlideBar callback, built on first use.
			/// </summary>
			static Delegate cb_attachAlphaSlideBar_Z;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog.Builder']/method[@name='attachAlphaSlideBar' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("attachAlphaSlideBar", "(Z)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;", "GetAttachAlphaSlideBar_ZHandler")]
			public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder AttachAlphaSlideBar (bool value)
			{
				const string __id = "attachAlphaSlideBar.(Z)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;";
				
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// The bool travels as a JNI boolean in the single argument slot.
				__args [0] = new global::Java.Interop.JniArgumentValue (value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The wrapper takes ownership of the returned local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			static Delegate GetAttachAlphaSlideBar_ZHandler ()
			{
				if (cb_attachAlphaSlideBar_Z == null)
					cb_attachAlphaSlideBar_Z = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, bool, IntPtr> (n_AttachAlphaSlideBar_Z));
				return cb_attachAlphaSlideBar_Z;
			}

			/// <summary>
			/// Java-to-.NET path: resolves the managed builder without taking ownership, calls the
			/// virtual method so overrides run, and returns a fresh local reference to Java.
			/// </summary>
			static IntPtr n_AttachAlphaSlideBar_Z (IntPtr jnienv, IntPtr native__this, bool value)
			{
				global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.AttachAlphaSlideBar (value));
			}

			/// <summary>
			/// Cached delegate for the attachBrightnessSlideBar callback, built on first use.
			/// </summary>
			static Delegate cb_attachBrightnessSlideBar_Z;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog.Builder']/method[@name='attachBrightnessSlideBar' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("attachBrightnessSlideBar", "(Z)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;", "GetAttachBrightnessSlideBar_ZHandler")]
			public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder AttachBrightnessSlideBar (bool value)
			{
				const string __id = "attachBrightnessSlideBar.(Z)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;";
				
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			static Delegate GetAttachBrightnessSlideBar_ZHandler ()
			{
				if (cb_attachBrightnessSlideBar_Z == null)
					cb_attachBrightnessSlideBar_Z = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, bool, IntPtr> (n_AttachBrightnessSlideBar_Z));
				return cb_attachBrightnessSlideBar_Z;
			}

			/// <summary>
			/// Called from Java; resolves the peer without ownership and returns a new local
			/// reference to whatever the managed method returns.
			/// </summary>
			static IntPtr n_AttachBrightnessSlideBar_Z (IntPtr jnienv, IntPtr native__this, bool value)
			{
				global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.AttachBrightnessSlideBar (value));
			}

			/// <summary>
			/// Cached delegate for the setColorPickerView callback.
			/// </summary>
			static Delegate cb_setColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog.Builder']/method[@name='setColorPickerView' and count(parameter)=1 and parameter[1][@type='com.telmelor.colorpickerview.ColorPickerView']]"
			[Register ("setColorPickerView", "(Lcom/telmelor/colorpickerview/ColorPickerView;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;", "GetSetColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_Handler")]
			public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder SetColorPickerView (global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet colorPickerView)
			{
				const string __id = "setColorPickerView.(Lcom/telmelor/colorpickerview/ColorPickerView;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;";
				
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// A null view is sent as a Java null.
				__args [0] = new global::Java.Interop.JniArgumentValue (colorPickerView == null ? IntPtr.Zero : ((global::Java.Lang.Object) colorPickerView).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			static Delegate GetSetColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_Handler ()
			{
				if (cb_setColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_ == null)
					cb_setColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_SetColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_));
				return cb_setColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_;
			}

			static IntPtr n_SetColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_colorPickerView)
			{
				global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The incoming view reference belongs to Java, so it is wrapped with DoNotTransfer
				// and not released here.
				global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet colorPickerView = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet> (native_colorPickerView, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.SetColorPickerView (colorPickerView));
			}

			/// <summary>
			/// Cached delegate for the setPositiveButton overload that takes a resource id and a
			/// listener.
			/// </summary>
			static Delegate cb_setPositiveButton_ILcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog.Builder']/method[@name='setPositiveButton' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='com.telmelor.colorpickerview.listeners.ColorPickerViewListener']]"
			[Register ("setPositiveButton", "(ILcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;", "GetSetPositiveButton_ILcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_Handler")]
			public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder SetPositiveButton (int textId, global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener colorListener)
			{
				const string __id = "setPositiveButton.(ILcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;";
				
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (textId);
				// The listener is cast to Java.Lang.Object to read its handle, so an object that
				// implements the interface without deriving from Java.Lang.Object fails this cast
				// with an InvalidCastException; a null listener is sent as a Java null.
				__args [1] = new global::Java.Interop.JniArgumentValue (colorListener == null ? IntPtr.Zero : ((global::Java.Lang.Object) colorListener).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			static Delegate GetSetPositiveButton_ILcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_Handler ()
			{
				if (cb_setPositiveButton_ILcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_ == null)
					cb_setPositiveButton_ILcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int, IntPtr, IntPtr> (n_SetPositiveButton_ILcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_));
				return cb_setPositiveButton_ILcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_;
			}

			static IntPtr n_SetPositiveButton_ILcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_ (IntPtr jnienv, IntPtr native__this, int textId, IntPtr native_colorListener)
			{
				global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The listener reference from Java is wrapped without ownership, so Java's
				// reference stays valid after the call.
				global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener colorListener = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener> (native_colorListener, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.SetPositiveButton (textId, colorListener));
			}

			/// <summary>
			/// Cached delegate for the setPositiveButton overload that takes text and a listener.
			/// </summary>
			static Delegate cb_setPositiveButton_Ljava_lang_CharSequence_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog.Builder']/method[@name='setPositiveButton' and count(parameter)=2 and parameter[1][@type='java.lang.CharSequence'] and parameter[2][@type='com.telmelor.colorpickerview.listeners.ColorPickerViewListener']]"
			[Register ("setPositiveButton", "(Ljava/lang/CharSequence;Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;", "GetSetPositiveButton_Ljava_lang_CharSequence_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_Handler")]
			public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder SetPositiveButton (global::Java.Lang.ICharSequence text, global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener colorListener)
			{
				const string __id = "setPositiveButton.(Ljava/lang/CharSequence;Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;";
				// Makes a local reference that this method owns and must delete.
				IntPtr native_text = CharSequence.ToLocalJniHandle (text);
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
					__args [0] = new global::Java.Interop.JniArgumentValue (native_text);
					__args [1] = new global::Java.Interop.JniArgumentValue (colorListener == null ? IntPtr.Zero : ((global::Java.Lang.Object) colorListener).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// The delete sits in finally, so the local reference is released even when the
					// Java call throws.
					JNIEnv.DeleteLocalRef (native_text);
				}
			}

			static Delegate GetSetPositiveButton_Ljava_lang_CharSequence_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_Handler ()
			{
				if (cb_setPositiveButton_Ljava_lang_CharSequence_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_ == null)
					cb_setPositiveButton_Ljava_lang_CharSequence_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr> (n_SetPositiveButton_Ljava_lang_CharSequence_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_));
				return cb_setPositiveButton_Ljava_lang_CharSequence_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_;
			}

			static IntPtr n_SetPositiveButton_Ljava_lang_CharSequence_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_text, IntPtr native_colorListener)
			{
				global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the incoming text without ownership; Java keeps its own reference to it.
				global::Java.Lang.ICharSequence text = global::Java.Lang.Object.GetObject<global::Java.Lang.ICharSequence> (native_text, JniHandleOwnership.DoNotTransfer);
				global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener colorListener = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener> (native_colorListener, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.SetPositiveButton (text, colorListener));
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("CodeQuality", "CQ1051:Call the convenience method instead.", Justification = "Explicit extern peer type")]
			public global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder SetPositiveButton (string text, global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener colorListener)
			{
				// For text "OK", a Java string holding "OK" is created here, and the overload
				// above makes its own local reference to it; a null string stays null.
				Java.Lang.String native_text = text == null ? null : new Java.Lang.String (text);
				global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder __ret = SetPositiveButton (native_text, colorListener);
				// The wrapper is disposed only when one was created, which means a null text skips
				// this step.
				if (native_text != null)
					native_text.Dispose ();
				return __ret;
			}

			/// <summary>
			/// Cached delegate for the setPreferenceName callback.
			/// </summary>
			static Delegate cb_setPreferenceName_Ljava_lang_String_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog.Builder']/method[@name='setPreferenceName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setPreferenceName", "(Ljava/lang/String;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;", "GetSetPreferenceName_Ljava_lang_String_Handler")]
			public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder SetPreferenceName (string preferenceName)
			{
				const string __id = "setPreferenceName.(Ljava/lang/String;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;";
				// Creates a Java string as a local reference, which the finally block below
				// deletes.
				IntPtr native_preferenceName = JNIEnv.NewString (preferenceName);
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (native_preferenceName);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Runs even if the Java call throws, so the string's local reference is always
					// released.
					JNIEnv.DeleteLocalRef (native_preferenceName);
				}
			}

			static Delegate GetSetPreferenceName_Ljava_lang_String_Handler ()
			{
				if (cb_setPreferenceName_Ljava_lang_String_ == null)
					cb_setPreferenceName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_SetPreferenceName_Ljava_lang_String_));
				return cb_setPreferenceName_Ljava_lang_String_;
			}

			static IntPtr n_SetPreferenceName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_preferenceName)
			{
				global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerDialog.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Copies the Java string into a .NET string; DoNotTransfer leaves Java's reference
				// alone.
				string preferenceName = JNIEnv.GetString (native_preferenceName, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.SetPreferenceName (preferenceName));
			}

			/// <summary>
			/// Members for the nested Java class, whose JNI name joins outer and inner with '$';
			/// all Builder calls and constructors use this instance, not the outer class's.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/ColorPickerDialog$Builder", typeof (Builder));
			/// <summary>
			/// Points the base builder's peer code at the nested Java class's method table.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Java class handle for the builder, paired with ThresholdType below.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Hides the base builder's class_ref with this nested class's handle.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Wraps an existing Java builder; the transfer value decides whether this wrapper owns
			/// the reference.
			/// </summary>
			protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog.Builder']/constructor[@name='ColorPickerDialog.Builder' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
			[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
			public unsafe Builder (global::Android.Content.Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// If a Java object is already attached, the constructor returns without creating
				// another one.
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;

				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// A null context is sent as a Java null.
				__args [0] = new global::Java.Interop.JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
				// Binds the new Java object to this peer before FinishCreateInstance completes
				// construction.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmelor.colorpickerview']/class[@name='ColorPickerDialog.Builder']/constructor[@name='ColorPickerDialog.Builder' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int']]"
			[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;I)V", "")]
			public unsafe Builder (global::Android.Content.Context context, int themeResId) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;

				// Two argument slots, to match the "(Landroid/content/Context;I)V" signature used
				// in both calls below.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// The theme id is passed as a plain int.
				__args [1] = new global::Java.Interop.JniArgumentValue (themeResId);
				// The signature string selects the two-argument Java constructor and must agree
				// with the argument array filled above.
				global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;I)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;I)V", this, __args);
			}

		}
	}
}
