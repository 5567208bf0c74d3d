#pragma warning disable 1591

using System;

namespace Com.Telmelor.Colorpickerview {
	
	
	/// <summary>Auto-generated glue class.</summary>
	[global::Android.Runtime.RegisterAttribute("com/telmelor/colorpickerview/FadeUtils", DoNotGenerateAcw=true)]
	public class FadeUtils : global::Java.Lang.Object {
		
		internal static new global::System.IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}
		
		protected override global::System.IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}
		
		/// <summary>INTERNAL; Needed by the runtime to wrap Android handles into managed objects.</summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("AOT", "AOT001")]
		protected FadeUtils (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : 
				base (javaReference, transfer)
		{
			return;
		}
		
		[global::Android.Runtime.RegisterAttribute(".ctor", "()V", "")]
		public unsafe FadeUtils () : 
				base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero) {
				return;
			}
			
			global::Java.Interop.JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			SetHandle(o.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}
		
		[global::Android.Runtime.RegisterAttribute("fadeIn", "(Landroid/view/View;)V", "")]
		public static unsafe void FadeIn (global::Android.Views.View view)
		{
			const string __id = "fadeIn.(Landroid/view/View;)V";
			try {
				global::Java.Interop.JniArgumentValue* __w = stackalloc global::Java.Interop.JniArgumentValue [1];
				__w [0] = new global::Java.Interop.JniArgumentValue ((view == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) view).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __w);
			} finally {
			}
		}
		
		[global::Android.Runtime.RegisterAttribute("fadeOut", "(Landroid/view/View;)V", "")]
		public static unsafe void FadeOut (global::Android.Views.View view)
		{
			const string __id = "fadeOut.(Landroid/view/View;)V";
			try {
				global::Java.Interop.JniArgumentValue* __w = stackalloc global::Java.Interop.JniArgumentValue [1];
				__w [0] = new global::Java.Interop.JniArgumentValue ((view == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) view).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __w);
			} finally {
			}
		}
		
		internal static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/telmelor/colorpickerview/FadeUtils", typeof (global::Com.Telmelor.Colorpickerview.FadeUtils));
	}
}

namespace Com.Telmelor.Colorpickerview.Sliders {
	
	
	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']"
	[global::Android.Runtime.RegisterAttribute("com/telmelor/colorpickerview/sliders/AbstractSlider", DoNotGenerateAcw=true)]
	public abstract class AbstractSlider : global::Android.Widget.FrameLayout {
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='borderColor']"
		[global::Android.Runtime.RegisterAttribute ("borderColor")]
		protected int BorderColor {
			get {
				return _members.InstanceFields.GetInt32Value ("borderColor.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("borderColor.I", this, value);
			}
		}
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='borderPaint']"
		[global::Android.Runtime.RegisterAttribute ("borderPaint")]
		protected global::Android.Graphics.Paint BorderPaint {
			get {
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Paint> (_members.InstanceFields.GetObjectValue ("borderPaint.Landroid/graphics/Paint;", this).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			set {
				global::System.IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("borderPaint.Landroid/graphics/Paint;", this, new global::Java.Interop.JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='borderSize']"
		[global::Android.Runtime.RegisterAttribute ("borderSize")]
		protected int BorderSize {
			get {
				return _members.InstanceFields.GetInt32Value ("borderSize.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("borderSize.I", this, value);
			}
		}
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='color']"
		[global::Android.Runtime.RegisterAttribute ("color")]
		protected int CurrentColor {
			get {
				return _members.InstanceFields.GetInt32Value ("color.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("color.I", this, value);
			}
		}
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='colorPaint']"
		[global::Android.Runtime.RegisterAttribute ("colorPaint")]
		protected global::Android.Graphics.Paint ColorPaint {
			get {
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Paint> (_members.InstanceFields.GetObjectValue ("colorPaint.Landroid/graphics/Paint;", this).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			set {
				global::System.IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("colorPaint.Landroid/graphics/Paint;", this, new global::Java.Interop.JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='colorPickerView']"
		[global::Android.Runtime.RegisterAttribute ("colorPickerView")]
		public global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet ColorPickerView {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet> (_members.InstanceFields.GetObjectValue ("colorPickerView.Lcom/telmelor/colorpickerview/ColorPickerView;", this).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			set {
				global::System.IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("colorPickerView.Lcom/telmelor/colorpickerview/ColorPickerView;", this, new global::Java.Interop.JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='preferenceName']"
		[global::Android.Runtime.RegisterAttribute ("preferenceName")]
		protected string PreferenceNameString {
			get {
				return global::Android.Runtime.JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("preferenceName.Ljava/lang/String;", this).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			set {
				global::System.IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("preferenceName.Ljava/lang/String;", this, new global::Java.Interop.JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='selectedX']"
		[global::Android.Runtime.RegisterAttribute ("selectedX")]
		protected int CurrentX {
			get {
				return _members.InstanceFields.GetInt32Value ("selectedX.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("selectedX.I", this, value);
			}
		}
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='selector']"
		[global::Android.Runtime.RegisterAttribute ("selector")]
		protected global::Android.Widget.ImageView Selector {
			get {
				return global::Java.Lang.Object.GetObject<global::Android.Widget.ImageView> (_members.InstanceFields.GetObjectValue ("selector.Landroid/widget/ImageView;", this).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			set {
				global::System.IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("selector.Landroid/widget/ImageView;", this, new global::Java.Interop.JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='selectorDrawable']"
		[global::Android.Runtime.RegisterAttribute ("selectorDrawable")]
		protected global::Android.Graphics.Drawables.Drawable SelectorDrawable {
			get {
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable> (_members.InstanceFields.GetObjectValue ("selectorDrawable.Landroid/graphics/drawable/Drawable;", this).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			set {
				global::System.IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("selectorDrawable.Landroid/graphics/drawable/Drawable;", this, new global::Java.Interop.JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/field[@name='selectorPosition']"
		[global::Android.Runtime.RegisterAttribute ("selectorPosition")]
		protected float CurrentPosition {
			get {
				return _members.InstanceFields.GetSingleValue ("selectorPosition.F", this);
			}
			set {
				_members.InstanceFields.SetValue ("selectorPosition.F", this, value);
			}
		}
		
		internal static new global::System.IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}
		
		protected override global::System.IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}
		
		/// <summary>INTERNAL; Needed by the runtime to wrap Android handles into managed objects.</summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("AOT", "AOT001")]
		protected AbstractSlider (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : 
				base (javaReference, transfer)
		{
			return;
		}
		
		[global::Android.Runtime.RegisterAttribute(".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe AbstractSlider (global::Android.Content.Context context) : 
				base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero) {
				return;
			}
			
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			global::Java.Interop.JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
			SetHandle(o.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
		}
		
		[global::Android.Runtime.RegisterAttribute(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe AbstractSlider (global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : 
				base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero) {
				return;
			}
			
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
			__args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			__args [1] = new global::Java.Interop.JniArgumentValue ((attrs == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
			global::Java.Interop.JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", ((object) this).GetType (), __args);
			SetHandle(o.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
		}
		
		[global::Android.Runtime.RegisterAttribute(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
		public unsafe AbstractSlider (global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr) : 
				base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero) {
				return;
			}
			
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
			__args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			__args [1] = new global::Java.Interop.JniArgumentValue ((attrs == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
			__args [2] = new global::Java.Interop.JniArgumentValue (defStyleAttr);
			global::Java.Interop.JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", ((object) this).GetType (), __args);
			SetHandle(o.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", this, __args);
		}
		
		[global::Android.Runtime.RegisterAttribute(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;II)V", "")]
		public unsafe AbstractSlider (global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : 
				base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero) {
				return;
			}
			
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [4];
			__args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			__args [1] = new global::Java.Interop.JniArgumentValue ((attrs == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
			__args [2] = new global::Java.Interop.JniArgumentValue (defStyleAttr);
			__args [3] = new global::Java.Interop.JniArgumentValue (defStyleRes);
			global::Java.Interop.JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;II)V", ((object) this).GetType (), __args);
			SetHandle(o.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;II)V", this, __args);
		}
		
		static Delegate cb_getColor;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='getColor' and count(parameter)=0]"
		public virtual unsafe int Color {
			[global::Android.Runtime.RegisterAttribute ("getColor", "()I", "GetGetColorHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getColor.()I", this, null);
			}
		}
		
		static Delegate cb_getPreferenceName;
		
		static Delegate cb_setPreferenceName_Ljava_lang_String_;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='getPreferenceName' and count(parameter)=0]"
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='setPreferenceName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		public virtual unsafe string PreferenceName {
			[global::Android.Runtime.RegisterAttribute ("getPreferenceName", "()Ljava/lang/String;", "GetGetPreferenceNameHandler")]
			get {
				return global::Android.Runtime.JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getPreferenceName.()Ljava/lang/String;", this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.RegisterAttribute ("setPreferenceName", "(Ljava/lang/String;)V", "GetSetPreferenceName_Ljava_lang_String_Handler")]
			set {
				global::System.IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					const string __id = "setPreferenceName.(Ljava/lang/String;)V";
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		static Delegate cb_getSelectedX;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='getSelectedX' and count(parameter)=0]"
		public virtual unsafe int SelectedX {
			[global::Android.Runtime.RegisterAttribute ("getSelectedX", "()I", "GetGetSelectedXHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getSelectedX.()I", this, null);
			}
		}
		
		static Delegate cb_getSelectorPosition;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='getSelectorPosition' and count(parameter)=0]"
		protected virtual unsafe float SelectorPosition {
			[global::Android.Runtime.RegisterAttribute ("getSelectorPosition", "()F", "GetGetSelectorPositionHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualSingleMethod ("getSelectorPosition.()F", this, null);
			}
		}
		
		static Delegate cb_assembleColor;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='assembleColor' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("assembleColor", "()I", "GetAssembleColorHandler")]
		public abstract int AssembleColor ();
		
		static Delegate cb_attachColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='attachColorPickerView' and count(parameter)=1 and parameter[1][@type='com.telmelor.colorpickerview.ColorPickerView']]"
		[global::Android.Runtime.RegisterAttribute ("attachColorPickerView", "(Lcom/telmelor/colorpickerview/ColorPickerView;)V", "GetAttachColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_Handler")]
		public virtual unsafe void AttachColorPickerView (global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet colorPickerView)
		{
			const string __id = "attachColorPickerView.(Lcom/telmelor/colorpickerview/ColorPickerView;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue ((colorPickerView == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) colorPickerView).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}
		
		static Delegate cb_getAttrs_Landroid_util_AttributeSet_;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='getAttrs' and count(parameter)=1 and parameter[1][@type='android.util.AttributeSet']]"
		[global::Android.Runtime.RegisterAttribute ("getAttrs", "(Landroid/util/AttributeSet;)V", "GetGetAttrs_Landroid_util_AttributeSet_Handler")]
		protected abstract void GetAttrs (global::Android.Util.IAttributeSet p0);
		
		static Delegate cb_notifyColor;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='notifyColor' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("notifyColor", "()V", "GetNotifyColorHandler")]
		public virtual unsafe void NotifyColor ()
		{
			const string __id = "notifyColor.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}
		
		static Delegate cb_onInflateFinished;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='onInflateFinished' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("onInflateFinished", "()V", "GetOnInflateFinishedHandler")]
		public abstract void OnInflateFinished ();
		
		static Delegate cb_setSelectorPosition_F;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='setSelectorPosition' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.RegisterAttribute ("setSelectorPosition", "(F)V", "GetSetSelectorPosition_FHandler")]
		public virtual unsafe void SetSelectorPosition (float selectorPosition)
		{
			const string __id = "setSelectorPosition.(F)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (selectorPosition);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}
		
		static Delegate cb_updatePaint_Landroid_graphics_Paint_;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='updatePaint' and count(parameter)=1 and parameter[1][@type='android.graphics.Paint']]"
		[global::Android.Runtime.RegisterAttribute ("updatePaint", "(Landroid/graphics/Paint;)V", "GetUpdatePaint_Landroid_graphics_Paint_Handler")]
		protected abstract void UpdatePaint (global::Android.Graphics.Paint p0);
		
		static Delegate cb_updateSelectorX_I;
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AbstractSlider']/method[@name='updateSelectorX' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.RegisterAttribute ("updateSelectorX", "(I)V", "GetUpdateSelectorX_IHandler")]
		public virtual unsafe void UpdateSelectorX (int x)
		{
			const string __id = "updateSelectorX.(I)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (x);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}
		
		internal static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/telmelor/colorpickerview/sliders/AbstractSlider", typeof (global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider));
		private static  Delegate GetGetColorHandler ()
		{
			if (cb_getColor == null)
				cb_getColor = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, int>) n_GetColor);
			return cb_getColor;
		}
		
		private static int n_GetColor (global::System.IntPtr jnienv, global::System.IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.Color;
		}
		
		private static  Delegate GetGetPreferenceNameHandler ()
		{
			if (cb_getPreferenceName == null)
				cb_getPreferenceName = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_GetPreferenceName);
			return cb_getPreferenceName;
		}
		
		private static global::System.IntPtr n_GetPreferenceName (global::System.IntPtr jnienv, global::System.IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.NewString (__this.PreferenceName);
		}
		
		private static  Delegate GetSetPreferenceName_Ljava_lang_String_Handler ()
		{
			if (cb_setPreferenceName_Ljava_lang_String_ == null)
				cb_setPreferenceName_Ljava_lang_String_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_SetPreferenceName_Ljava_lang_String_);
			return cb_setPreferenceName_Ljava_lang_String_;
		}
		
		private static void n_SetPreferenceName_Ljava_lang_String_ (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_preferenceName)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string preferenceName = global::Android.Runtime.JNIEnv.GetString (native_preferenceName, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.PreferenceName = preferenceName;
		}
		
		private static  Delegate GetGetSelectedXHandler ()
		{
			if (cb_getSelectedX == null)
				cb_getSelectedX = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, int>) n_GetSelectedX);
			return cb_getSelectedX;
		}
		
		private static int n_GetSelectedX (global::System.IntPtr jnienv, global::System.IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.SelectedX;
		}
		
		private static  Delegate GetGetSelectorPositionHandler ()
		{
			if (cb_getSelectorPosition == null)
				cb_getSelectorPosition = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, float>) n_GetSelectorPosition);
			return cb_getSelectorPosition;
		}
		
		private static float n_GetSelectorPosition (global::System.IntPtr jnienv, global::System.IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.SelectorPosition;
		}
		
		private static  Delegate GetAssembleColorHandler ()
		{
			if (cb_assembleColor == null)
				cb_assembleColor = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, int>) n_AssembleColor);
			return cb_assembleColor;
		}
		
		private static int n_AssembleColor (global::System.IntPtr jnienv, global::System.IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.AssembleColor ();
		}
		
		private static  Delegate GetAttachColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_Handler ()
		{
			if (cb_attachColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_ == null)
				cb_attachColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_AttachColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_);
			return cb_attachColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_;
		}
		
		private static void n_AttachColorPickerView_Lcom_telmelor_colorpickerview_ColorPickerView_ (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_colorPickerView)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet colorPickerView = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet> (native_colorPickerView, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.AttachColorPickerView (colorPickerView);
		}
		
		private static  Delegate GetGetAttrs_Landroid_util_AttributeSet_Handler ()
		{
			if (cb_getAttrs_Landroid_util_AttributeSet_ == null)
				cb_getAttrs_Landroid_util_AttributeSet_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_GetAttrs_Landroid_util_AttributeSet_);
			return cb_getAttrs_Landroid_util_AttributeSet_;
		}
		
		private static void n_GetAttrs_Landroid_util_AttributeSet_ (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_p0)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Util.IAttributeSet p0 = global::Java.Lang.Object.GetObject<global::Android.Util.IAttributeSet> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.GetAttrs (p0);
		}
		
		private static  Delegate GetNotifyColorHandler ()
		{
			if (cb_notifyColor == null)
				cb_notifyColor = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr>) n_NotifyColor);
			return cb_notifyColor;
		}
		
		private static void n_NotifyColor (global::System.IntPtr jnienv, global::System.IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.NotifyColor ();
		}
		
		private static  Delegate GetOnInflateFinishedHandler ()
		{
			if (cb_onInflateFinished == null)
				cb_onInflateFinished = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr>) n_OnInflateFinished);
			return cb_onInflateFinished;
		}
		
		private static void n_OnInflateFinished (global::System.IntPtr jnienv, global::System.IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnInflateFinished ();
		}
		
		private static  Delegate GetSetSelectorPosition_FHandler ()
		{
			if (cb_setSelectorPosition_F == null)
				cb_setSelectorPosition_F = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr, float>) n_SetSelectorPosition_F);
			return cb_setSelectorPosition_F;
		}
		
		private static void n_SetSelectorPosition_F (global::System.IntPtr jnienv, global::System.IntPtr native__this, float selectorPosition)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetSelectorPosition (selectorPosition);
		}
		
		private static  Delegate GetUpdatePaint_Landroid_graphics_Paint_Handler ()
		{
			if (cb_updatePaint_Landroid_graphics_Paint_ == null)
				cb_updatePaint_Landroid_graphics_Paint_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_UpdatePaint_Landroid_graphics_Paint_);
			return cb_updatePaint_Landroid_graphics_Paint_;
		}
		
		private static void n_UpdatePaint_Landroid_graphics_Paint_ (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_p0)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Paint p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Paint> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.UpdatePaint (p0);
		}
		
		private static  Delegate GetUpdateSelectorX_IHandler ()
		{
			if (cb_updateSelectorX_I == null)
				cb_updateSelectorX_I = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr, int>) n_UpdateSelectorX_I);
			return cb_updateSelectorX_I;
		}
		
		private static void n_UpdateSelectorX_I (global::System.IntPtr jnienv, global::System.IntPtr native__this, int x)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AbstractSlider> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.UpdateSelectorX (x);
		}
		
	}
}
