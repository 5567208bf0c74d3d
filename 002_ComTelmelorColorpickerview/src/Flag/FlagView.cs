/*
 * Wraps an abstract Java RelativeLayout subclass so managed code can both call it and subclass it.
 * Calls from C# go out through the shared _members table by JNI name and signature. Each Java
 * virtual method is paired with three pieces: a static cb_ delegate field, a Get…Handler factory
 * named in its Register attribute, and an n_ callback. The callback maps the Java this and
 * arguments back to managed peers and calls the C# member, so a managed override runs when Java
 * code calls the method. FlagViewInvoker is the concrete peer used when a Java object of this
 * abstract type reaches managed code; it implements OnRefresh by calling the Java implementation.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview.Flag
{
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/flag/FlagView", DoNotGenerateAcw=true)]
	public abstract class FlagView : global::Android.Widget.RelativeLayout {

		/// <summary>
		/// JNI class name plus managed type. ThresholdClass and ThresholdType return its values,
		/// and the instance-call helpers compare the peer's runtime type against them to choose
		/// between virtual and non-virtual dispatch.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/flag/FlagView", typeof (FlagView));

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
		/// Wraps an existing Java object without running a Java constructor. It is protected so
		/// only subclasses and the invoker can use it.
		/// </summary>
		protected FlagView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;I)V", "")]
		public unsafe FlagView (global::Android.Content.Context context, int layout) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base constructor ran with a zero handle. If a handle is already set here, the
			// Java object already exists and this peer was attached to it, so creating a second
			// Java instance must be skipped.
			if (Handle != IntPtr.Zero)
				return;

			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			// A null context is sent as a null JNI reference rather than causing a managed
			// exception.
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			__args [1] = new JniArgumentValue (layout);
			// Passing GetType() lets a managed subclass create a Java instance of its own Java
			// counterpart instead of the abstract FlagView. SetHandle binds that instance before
			// FinishCreateInstance runs the (Context, int) constructor with the same arguments.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;I)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;I)V", this, __args);
		}

		/// <summary>
		/// Caches the delegate for the getFlagMode callback. It is built lazily on first
		/// registration and reused afterwards.
		/// </summary>
		static Delegate cb_getFlagMode;
#pragma warning disable 0169

		/// <summary>
		/// Named in the getter's Register attribute. The runtime calls it when registering a
		/// managed subclass that overrides FlagMode, and the null check ensures the delegate is
		/// built only once.
		/// </summary>
		static Delegate GetGetFlagModeHandler ()
		{
			if (cb_getFlagMode == null)
				cb_getFlagMode = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetFlagMode);
			return cb_getFlagMode;
		}

		/// <summary>
		/// Runs when Java calls getFlagMode on an instance backed by a managed subclass.
		/// DoNotTransfer is used because the JNI this belongs to the caller. The result is returned
		/// as a new local reference for Java to own.
		/// </summary>
		static IntPtr n_GetFlagMode (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Flag.FlagView __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.FlagMode);
		}
#pragma warning restore 0169

		static Delegate cb_setFlagMode_Lcom_telmelor_colorpickerview_flag_FlagMode_;
#pragma warning disable 0169

		static Delegate GetSetFlagMode_Lcom_telmelor_colorpickerview_flag_FlagMode_Handler ()
		{
			if (cb_setFlagMode_Lcom_telmelor_colorpickerview_flag_FlagMode_ == null)
				cb_setFlagMode_Lcom_telmelor_colorpickerview_flag_FlagMode_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetFlagMode_Lcom_telmelor_colorpickerview_flag_FlagMode_);
			return cb_setFlagMode_Lcom_telmelor_colorpickerview_flag_FlagMode_;
		}

		static void n_SetFlagMode_Lcom_telmelor_colorpickerview_flag_FlagMode_ (IntPtr jnienv, IntPtr native__this, IntPtr native_flagMode)
		{
			global::Com.Telmelor.Colorpickerview.Flag.FlagView __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A null Java argument yields a null managed FlagMode, which is assigned unchanged.
			global::Com.Telmelor.Colorpickerview.Flag.FlagMode flagMode = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagMode> (native_flagMode, JniHandleOwnership.DoNotTransfer);
			__this.FlagMode = flagMode;
		}
#pragma warning restore 0169

		/// <summary>
		/// Virtual so managed subclasses can override it. The base getter and setter call Java's
		/// getFlagMode and setFlagMode; for a subclass instance the helpers call the Java method
		/// non-virtually, so base calls do not loop back through n_GetFlagMode.
		/// </summary>
		public virtual unsafe global::Com.Telmelor.Colorpickerview.Flag.FlagMode FlagMode {
			[global::Android.Runtime.Register ("getFlagMode", "()Lcom/telmelor/colorpickerview/flag/FlagMode;", "GetGetFlagModeHandler")]
			get {
				// The returned local reference is transferred to the wrapping FlagMode peer.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagMode> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getFlagMode.()Lcom/telmelor/colorpickerview/flag/FlagMode;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setFlagMode", "(Lcom/telmelor/colorpickerview/flag/FlagMode;)V", "GetSetFlagMode_Lcom_telmelor_colorpickerview_flag_FlagMode_Handler")]
			set {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null value is passed to Java as a null reference.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setFlagMode.(Lcom/telmelor/colorpickerview/flag/FlagMode;)V", this, __args);
			}
		}

		/// <summary>
		/// Callback plumbing for isFlipAble and setFlipAble, built the same way as for FlagMode.
		/// Booleans cross JNI by value, so no reference wrapping is needed.
		/// </summary>
		static Delegate cb_isFlipAble;
#pragma warning disable 0169

		static Delegate GetIsFlipAbleHandler ()
		{
			if (cb_isFlipAble == null)
				cb_isFlipAble = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsFlipAble);
			return cb_isFlipAble;
		}

		static bool n_IsFlipAble (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Flag.FlagView __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FlipAble;
		}
#pragma warning restore 0169

		static Delegate cb_setFlipAble_Z;
#pragma warning disable 0169

		static Delegate GetSetFlipAble_ZHandler ()
		{
			if (cb_setFlipAble_Z == null)
				cb_setFlipAble_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetFlipAble_Z);
			return cb_setFlipAble_Z;
		}

		static void n_SetFlipAble_Z (IntPtr jnienv, IntPtr native__this, bool flipAble)
		{
			global::Com.Telmelor.Colorpickerview.Flag.FlagView __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.FlipAble = flipAble;
		}
#pragma warning restore 0169

		public virtual unsafe bool FlipAble {
			[global::Android.Runtime.Register ("isFlipAble", "()Z", "GetIsFlipAbleHandler")]
			get {
				// A subclass that does not override FlipAble reaches the Java implementation
				// through this call.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isFlipAble.()Z", this, null);
			}
			[global::Android.Runtime.Register ("setFlipAble", "(Z)V", "GetSetFlipAble_ZHandler")]
			set {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setFlipAble.(Z)V", this, __args);
			}
		}

		/// <summary>
		/// Callback plumbing for gone(). Java calls n_Gone, which forwards to the managed Gone, so
		/// a C# override replaces the Java behaviour for subclass instances.
		/// </summary>
		static Delegate cb_gone;
#pragma warning disable 0169

		static Delegate GetGoneHandler ()
		{
			if (cb_gone == null)
				cb_gone = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Gone);
			return cb_gone;
		}

		static void n_Gone (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Flag.FlagView __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Gone ();
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("gone", "()V", "GetGoneHandler")]
		public virtual unsafe void Gone ()
		{
			// The method takes no arguments, so null is passed as the argument pointer.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("gone.()V", this, null);
		}

		/// <summary>
		/// Callback plumbing for onRefresh. Because OnRefresh is abstract in managed code, Java
		/// calls on a subclass instance always reach the subclass's implementation through this
		/// callback.
		/// </summary>
		static Delegate cb_onRefresh_Lcom_telmelor_colorpickerview_ColorEnvelope_;
#pragma warning disable 0169

		static Delegate GetOnRefresh_Lcom_telmelor_colorpickerview_ColorEnvelope_Handler ()
		{
			if (cb_onRefresh_Lcom_telmelor_colorpickerview_ColorEnvelope_ == null)
				cb_onRefresh_Lcom_telmelor_colorpickerview_ColorEnvelope_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnRefresh_Lcom_telmelor_colorpickerview_ColorEnvelope_);
			return cb_onRefresh_Lcom_telmelor_colorpickerview_ColorEnvelope_;
		}

		static void n_OnRefresh_Lcom_telmelor_colorpickerview_ColorEnvelope_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Telmelor.Colorpickerview.Flag.FlagView __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The envelope is wrapped without taking ownership, since the reference belongs to the
			// Java caller. A null envelope stays null.
			global::Com.Telmelor.Colorpickerview.ColorEnvelope p0 = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorEnvelope> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnRefresh (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Abstract, so every managed subclass must implement it. For Java-created instances,
		/// FlagViewInvoker supplies the implementation by calling Java.
		/// </summary>
		[global::Android.Runtime.Register ("onRefresh", "(Lcom/telmelor/colorpickerview/ColorEnvelope;)V", "GetOnRefresh_Lcom_telmelor_colorpickerview_ColorEnvelope_Handler")]
		public abstract void OnRefresh (global::Com.Telmelor.Colorpickerview.ColorEnvelope p0);

		static Delegate cb_receiveOnTouchEvent_Landroid_view_MotionEvent_;
#pragma warning disable 0169

		static Delegate GetReceiveOnTouchEvent_Landroid_view_MotionEvent_Handler ()
		{
			if (cb_receiveOnTouchEvent_Landroid_view_MotionEvent_ == null)
				cb_receiveOnTouchEvent_Landroid_view_MotionEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ReceiveOnTouchEvent_Landroid_view_MotionEvent_);
			return cb_receiveOnTouchEvent_Landroid_view_MotionEvent_;
		}

		static void n_ReceiveOnTouchEvent_Landroid_view_MotionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
		{
			global::Com.Telmelor.Colorpickerview.Flag.FlagView __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The MotionEvent reference is borrowed from the caller and not released here.
			global::Android.Views.MotionEvent e = global::Java.Lang.Object.GetObject<global::Android.Views.MotionEvent> (native_e, JniHandleOwnership.DoNotTransfer);
			__this.ReceiveOnTouchEvent (e);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("receiveOnTouchEvent", "(Landroid/view/MotionEvent;)V", "GetReceiveOnTouchEvent_Landroid_view_MotionEvent_Handler")]
		public virtual unsafe void ReceiveOnTouchEvent (global::Android.Views.MotionEvent e)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null event is passed to Java as a null reference.
			__args [0] = new JniArgumentValue ((e == null) ? IntPtr.Zero : ((global::Java.Lang.Object) e).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("receiveOnTouchEvent.(Landroid/view/MotionEvent;)V", this, __args);
		}

		/// <summary>
		/// Callback plumbing for visible(), which mirrors gone() above.
		/// </summary>
		static Delegate cb_visible;
#pragma warning disable 0169

		static Delegate GetVisibleHandler ()
		{
			if (cb_visible == null)
				cb_visible = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Visible);
			return cb_visible;
		}

		static void n_Visible (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Flag.FlagView __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Visible ();
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("visible", "()V", "GetVisibleHandler")]
		public virtual unsafe void Visible ()
		{
			// Calls the Java visible() with no arguments. For a managed subclass instance the call
			// is made non-virtually.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("visible.()V", this, null);
		}

	}

	/// <summary>
	/// Registered to the same Java class as FlagView. It gives the runtime a concrete type to
	/// instantiate when a Java FlagView with no managed subclass must be wrapped, since FlagView
	/// itself is abstract.
	/// </summary>
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/flag/FlagView", DoNotGenerateAcw=true)]
	internal class FlagViewInvoker : global::Com.Telmelor.Colorpickerview.Flag.FlagView {

		/// <summary>
		/// Its own table keyed to FlagViewInvoker, so ThresholdType reports the invoker type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/flag/FlagView", typeof (FlagViewInvoker));

		public FlagViewInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		[global::Android.Runtime.Register ("onRefresh", "(Lcom/telmelor/colorpickerview/ColorEnvelope;)V", "GetOnRefresh_Lcom_telmelor_colorpickerview_ColorEnvelope_Handler")]
		public override unsafe void OnRefresh (global::Com.Telmelor.Colorpickerview.ColorEnvelope p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : p0.Handle);
			// InvokeAbstractVoidMethod always dispatches virtually and reaches the Java object's
			// own onRefresh. A null envelope is passed as a null reference.
			_members.InstanceMethods.InvokeAbstractVoidMethod ("onRefresh.(Lcom/telmelor/colorpickerview/ColorEnvelope;)V", this, __args);
		}

	}

}
