/*
 * Exposes a Java color picker view, and its nested builder, to .NET through JNI. Each public
 * member packs its arguments into a stack-allocated JNI argument array, calls the Java method of
 * the same name through the shared peer-member cache, and wraps any returned Java object in a
 * managed peer. For each virtual member, a static handler factory lazily builds a delegate, and a
 * static n_ method receives calls from Java when a managed subclass overrides that member. The n_
 * method looks up the managed peer and runs the override. All state lives in the Java object,
 * reached through Handle. The managed side keeps only cached callback delegates and the per-class
 * member table. The builder's setters return a builder so that calls can be chained before Build
 * produces the view.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Com.Telmelor.Colorpickerview
{
    /// <summary>
    /// Maps this managed type onto an existing Java view class. With DoNotGenerateAcw set, no new
    /// Java wrapper class is emitted for this type, so calls reach the Java implementation through
    /// JNI lookups on that registered class.
    /// </summary>
    [Register("com/telmelor/colorpickerview/ColorPickerView", DoNotGenerateAcw = true)]
    public class ColorPickerViewDotNet : Android.Widget.FrameLayout, AndroidX.Lifecycle.ILifecycleObserver, Android.Runtime.IJavaObject, System.IDisposable
    {
        /// <summary>
        /// The one per-class table through which every constructor, method and field access below
        /// resolves its Java class, method IDs and field IDs. The lookup strings it receives
        /// combine a member name and a JNI signature, separated by a dot.
        /// </summary>
        internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers("com/telmelor/colorpickerview/ColorPickerView", typeof(ColorPickerViewDotNet));

        /// <summary>
        /// Raw JNI class handle taken from the peer-member table. It is internal, so other bindings
        /// in this assembly can refer to this Java class without looking it up again.
        /// </summary>
        internal static IntPtr class_ref
        {
            get
            {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Hands the shared member table to the Java.Lang.Object machinery, so that base-class
        /// helpers resolve members against this Java class rather than a parent's.
        /// </summary>
        public override global::Java.Interop.JniPeerMembers JniPeerMembers
        {
            get
            {
                return _members;
            }
        }

        /// <summary>
        /// Used with ThresholdType to tell whether the runtime object is exactly this binding or a
        /// managed subclass of it. The virtual-invoke helpers use that answer to choose between a
        /// virtual and a non-virtual Java call.
        /// </summary>
        protected override IntPtr ThresholdClass
        {
            get
            {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Returns the managed type registered for the Java class. If GetType() differs from this,
        /// for example in a subclass that overrides Color, the invoke helpers call the Java method
        /// non-virtually, so an override that calls base does not bounce back into itself.
        /// </summary>
        protected override Type ThresholdType
        {
            get
            {
                return _members.ManagedPeerType;
            }
        }

        /// <summary>
        /// Used by the runtime to wrap a Java instance that already exists, such as one returned
        /// from Build or from a getter. It creates no new Java object and only records the handle
        /// with the given ownership rule.
        /// </summary>
        protected ColorPickerViewDotNet(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates a new Java view for the given context. The base call starts with a zero handle,
        /// and the body below creates and attaches the Java object.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;)V", "")]
        public unsafe ColorPickerViewDotNet(global::Android.Content.Context context) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // The JNI constructor signature: one Context argument and a void return. It must match
            // a constructor on the Java class, or the instance creation below fails.
            const string __id = "(Landroid/content/Context;)V";
            // A non-zero handle means the Java object already exists, for example when Java
            // constructed it and is now activating this managed peer. Creating a second Java
            // object in that case would leave two objects for one wrapper, so the constructor
            // returns early.
            if (Handle != IntPtr.Zero)
                return;
            // The argument block lives on the stack, so it is freed when the constructor returns.
            // It only has to outlive the two creation calls that read it.
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
            // A null context is passed to Java as a null reference instead of throwing here. Any
            // rejection of null is left to the Java constructor.
            __args[0] = new global::Java.Interop.JniArgumentValue((context == null) ? IntPtr.Zero : context.Handle);
            // Allocates the Java object. Passing GetType() lets a managed subclass get an instance
            // of its own Java wrapper class instead of the plain view class.
            var __r = _members.InstanceMethods.StartCreateInstance(__id, GetType(), __args);
            // Takes ownership of the local reference returned by creation. TransferLocalRef makes
            // the wrapper keep its own reference and release the local one, so no JNI local
            // reference leaks.
            SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
            // Runs the Java constructor on the allocated object with the same arguments. It must
            // come after SetHandle, because it needs this wrapper's handle to identify the target
            // instance.
            _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
        }

        /// <summary>
        /// Constructor used when the view is inflated from layout XML, where Android supplies the
        /// attribute set. The steps are the same as the single-argument constructor, with two JNI
        /// arguments instead of one.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
        public unsafe ColorPickerViewDotNet(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Signature string for the context-plus-attributes constructor. The constructor
            // actually called on the Java side is picked by this string, not by the C# overload.
            const string __id = "(Landroid/content/Context;Landroid/util/AttributeSet;)V";
            if (Handle != IntPtr.Zero)
                return;
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[2];
            __args[0] = new global::Java.Interop.JniArgumentValue((context == null) ? IntPtr.Zero : context.Handle);
            // The attribute set is an interface, so it is cast to Java.Lang.Object to reach its
            // JNI handle. A null attribute set becomes a null Java reference.
            __args[1] = new global::Java.Interop.JniArgumentValue((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object)attrs).Handle);
            var __r = _members.InstanceMethods.StartCreateInstance(__id, GetType(), __args);
            SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
        }

        /// <summary>
        /// Adds a default style attribute to the inflation constructor. The int is passed to Java
        /// unchanged.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
        public unsafe ColorPickerViewDotNet(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            const string __id = "(Landroid/content/Context;Landroid/util/AttributeSet;I)V";
            if (Handle != IntPtr.Zero)
                return;
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[3];
            __args[0] = new global::Java.Interop.JniArgumentValue((context == null) ? IntPtr.Zero : context.Handle);
            __args[1] = new global::Java.Interop.JniArgumentValue((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object)attrs).Handle);
            // Primitive arguments such as this style attribute are stored by value in the argument
            // block and need no handle conversion.
            __args[2] = new global::Java.Interop.JniArgumentValue(defStyleAttr);
            var __r = _members.InstanceMethods.StartCreateInstance(__id, GetType(), __args);
            SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
        }

        /// <summary>
        /// The four-argument form also passes a default style resource. Otherwise it creates and
        /// attaches the Java object exactly as the shorter constructors do.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;II)V", "")]
        public unsafe ColorPickerViewDotNet(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            const string __id = "(Landroid/content/Context;Landroid/util/AttributeSet;II)V";
            if (Handle != IntPtr.Zero)
                return;
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[4];
            __args[0] = new global::Java.Interop.JniArgumentValue((context == null) ? IntPtr.Zero : context.Handle);
            __args[1] = new global::Java.Interop.JniArgumentValue((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object)attrs).Handle);
            __args[2] = new global::Java.Interop.JniArgumentValue(defStyleAttr);
            // The style resource goes last, so the slot order matches the parameter order in the
            // signature string.
            __args[3] = new global::Java.Interop.JniArgumentValue(defStyleRes);
            var __r = _members.InstanceMethods.StartCreateInstance(__id, GetType(), __args);
            SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
        }

        /// <summary>
        /// Holds the JNI-callable delegate for the action-mode getter. It stays null until the
        /// runtime first asks for it, which happens only when a managed subclass overrides
        /// ActionMode.
        /// </summary>
        static Delegate cb_getActionMode;
        /// <summary>
        /// Named in the getter's Register attribute, so the runtime can find it when registering
        /// native methods for a subclass. The same delegate is returned on every later call.
        /// </summary>
        static Delegate GetGetActionModeHandler()
        {
            // Creates the delegate on first use. Wrapping n_GetActionMode through JNINativeWrapper
            // lets a managed exception be reported back to Java instead of crossing the JNI
            // boundary unhandled.
            if (cb_getActionMode == null)
                cb_getActionMode = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetActionMode));
            return cb_getActionMode;
        }

        /// <summary>
        /// Entry point Java calls for getActionMode on a managed subclass instance. It returns the
        /// managed property's value as a JNI handle.
        /// </summary>
        static IntPtr n_GetActionMode(IntPtr jnienv, IntPtr native__this)
        {
            // DoNotTransfer is used because the reference to this comes from the JNI call frame
            // and belongs to Java, so the wrapper must not release it.
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Converts the managed result into a new local reference that Java receives as the
            // return value. A null property value gives a zero handle, which Java sees as null.
            return JNIEnv.ToLocalJniHandle(__this.ActionMode);
        }

        /// <summary>
        /// Cached delegate for the setActionMode callback. It is built lazily, in the same way as
        /// the getter's delegate.
        /// </summary>
        static Delegate cb_setActionMode_Lcom_telmelor_colorpickerview_ActionMode_;
        /// <summary>
        /// Factory named in the setter's Register attribute. It is used only when a subclass
        /// overrides the ActionMode property.
        /// </summary>
        static Delegate GetSetActionMode_Lcom_telmelor_colorpickerview_ActionMode_Handler()
        {
            if (cb_setActionMode_Lcom_telmelor_colorpickerview_ActionMode_ == null)
                cb_setActionMode_Lcom_telmelor_colorpickerview_ActionMode_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_SetActionMode_Lcom_telmelor_colorpickerview_ActionMode_));
            return cb_setActionMode_Lcom_telmelor_colorpickerview_ActionMode_;
        }

        /// <summary>
        /// Java calls this when the Java setter runs on a managed subclass. It unwraps both the
        /// target view and the argument before assigning the managed property.
        /// </summary>
        static void n_SetActionMode_Lcom_telmelor_colorpickerview_ActionMode_(IntPtr jnienv, IntPtr native__this, IntPtr native_actionMode)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The argument's reference also belongs to Java's call frame, so it is wrapped without
            // taking ownership. A null reference yields a null ActionMode.
            var actionMode = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ActionMode>(native_actionMode, JniHandleOwnership.DoNotTransfer);
            // Assigning the property dispatches to the subclass override, since this is the
            // virtual property itself.
            __this.ActionMode = actionMode;
        }

        /// <summary>
        /// Gets or sets an action mode.
        /// </summary>
        /// <value>The action mode.</value>
        public virtual unsafe global::Com.Telmelor.Colorpickerview.ActionMode ActionMode
        {
            // Ties this getter to the Java method and to the handler factory above. The third
            // string is the factory name the runtime looks up for overrides.
            [Register("getActionMode", "()Lcom/telmelor/colorpickerview/ActionMode;", "GetGetActionModeHandler")]
            get
            {
                // Calls the Java getter with no arguments. The virtual-or-non-virtual choice
                // follows the threshold type described earlier.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getActionMode.()Lcom/telmelor/colorpickerview/ActionMode;", this, null);
                // The returned local reference is handed to the wrapper with TransferLocalRef, so
                // it is released once the managed peer is found or created. A null Java result
                // gives null here.
                global::Com.Telmelor.Colorpickerview.ActionMode __ret = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ActionMode>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                return __ret;
            }
            // Ties the setter to Java's setActionMode and to its callback factory.
            [Register("setActionMode", "(Lcom/telmelor/colorpickerview/ActionMode;)V", "GetSetActionMode_Lcom_telmelor_colorpickerview_ActionMode_Handler")]
            set
            {
                // A one-slot argument block for the single object argument.
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                // Casts through Java.Lang.Object because ActionMode is used here as a bound type
                // whose handle is exposed on that base. A null value becomes a null Java argument.
                __args[0] = new global::Java.Interop.JniArgumentValue((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object)value).Handle);
                // Forwards to the Java setter. Nothing is stored on the managed side, so the
                // getter always reads the value back from Java.
                _members.InstanceMethods.InvokeVirtualVoidMethod("setActionMode.(Lcom/telmelor/colorpickerview/ActionMode;)V", this, __args);
            }
        }

        /// <summary>
        /// Lazily built delegate for the alpha slide bar getter callback.
        /// </summary>
        static Delegate cb_getAlphaSlideBar;
        /// <summary>
        /// The handler factory for AlphaSlideBar. It has no setter counterpart, because the
        /// property is read-only in this binding.
        /// </summary>
        static Delegate GetGetAlphaSlideBarHandler()
        {
            if (cb_getAlphaSlideBar == null)
                cb_getAlphaSlideBar = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetAlphaSlideBar));
            return cb_getAlphaSlideBar;
        }

        /// <summary>
        /// Java-to-managed entry for getAlphaSlideBar on an overriding subclass. It returns the
        /// managed result as a new local reference.
        /// </summary>
        static IntPtr n_GetAlphaSlideBar(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.AlphaSlideBar);
        }

        /// <summary>
        /// Gets an alphaSlideBar.
        /// </summary>
        /// <value>The alphaSlideBar.</value>
        public virtual unsafe global::Com.Telmelor.Colorpickerview.Sliders.AlphaSlideBar AlphaSlideBar
        {
            // Read-only property; the slide bar is supplied through AttachAlphaSlider or the
            // builder instead.
            [Register("getAlphaSlideBar", "()Lcom/telmelor/colorpickerview/sliders/AlphaSlideBar;", "GetGetAlphaSlideBarHandler")]
            get
            {
                // Fetches the attached slide bar from Java with no arguments.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getAlphaSlideBar.()Lcom/telmelor/colorpickerview/sliders/AlphaSlideBar;", this, null);
                // Wraps the returned reference and releases the local one. If no slide bar is
                // attached and Java returns null, the property is null.
                global::Com.Telmelor.Colorpickerview.Sliders.AlphaSlideBar __ret = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaSlideBar>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                return __ret;
            }
        }

        /// <summary>
        /// Cached callback delegate for the brightness slider getter.
        /// </summary>
        static Delegate cb_getBrightnessSlider;
        /// <summary>
        /// Builds the delegate for getBrightnessSlider on first request and returns the cached one
        /// afterwards.
        /// </summary>
        static Delegate GetGetBrightnessSliderHandler()
        {
            if (cb_getBrightnessSlider == null)
                cb_getBrightnessSlider = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetBrightnessSlider));
            return cb_getBrightnessSlider;
        }

        /// <summary>
        /// Called from Java when a subclass overrides BrightnessSlider. The property is read and
        /// handed back as a local reference.
        /// </summary>
        static IntPtr n_GetBrightnessSlider(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.BrightnessSlider);
        }

        /// <summary>
        /// Gets a brightnessSlider.
        /// </summary>
        /// <value>The brightnessSlider.</value>
        public virtual unsafe global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar BrightnessSlider
        {
            // The managed name BrightnessSlider maps to Java's getBrightnessSlider, while the
            // matching attach method and the builder setter use the names shown further down.
            [Register("getBrightnessSlider", "()Lcom/telmelor/colorpickerview/sliders/BrightnessSlideBar;", "GetGetBrightnessSliderHandler")]
            get
            {
                // Calls the Java getter. Its signature returns the brightness slide bar type.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getBrightnessSlider.()Lcom/telmelor/colorpickerview/sliders/BrightnessSlideBar;", this, null);
                // Ownership of the local reference passes to the wrapper; a null Java value
                // becomes null.
                global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar __ret = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                return __ret;
            }
        }

        /// <summary>
        /// Delegate cache for the color getter callback.
        /// </summary>
        static Delegate cb_getColor;
        /// <summary>
        /// Factory for the getColor callback. It returns a delegate whose result is a raw int
        /// rather than a handle.
        /// </summary>
        static Delegate GetGetColorHandler()
        {
            if (cb_getColor == null)
                cb_getColor = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, int>(n_GetColor));
            return cb_getColor;
        }

        /// <summary>
        /// Returns the managed Color value straight to Java. An int needs no reference conversion,
        /// unlike the object getters.
        /// </summary>
        static int n_GetColor(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.Color;
        }

        /// <summary>
        /// The current color as a packed int, read fresh from Java on every access. Nothing is
        /// cached on the managed side.
        /// </summary>
        public virtual unsafe int Color
        {
            // Signature ()I: no arguments and an int result.
            [Register("getColor", "()I", "GetGetColorHandler")]
            get
            {
                // Uses the Int32 invoke helper, so the value comes back unboxed with no wrapper
                // object. It is always read straight from the Java getter.
                return _members.InstanceMethods.InvokeVirtualInt32Method("getColor.()I", this, null);
            }
        }

        /// <summary>
        /// Delegate cache for the color envelope getter callback.
        /// </summary>
        static Delegate cb_getColorEnvelope;
        /// <summary>
        /// Factory for getColorEnvelope overrides, created on first request.
        /// </summary>
        static Delegate GetGetColorEnvelopeHandler()
        {
            if (cb_getColorEnvelope == null)
                cb_getColorEnvelope = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetColorEnvelope));
            return cb_getColorEnvelope;
        }

        /// <summary>
        /// Hands a subclass's envelope back to Java as a new local reference.
        /// </summary>
        static IntPtr n_GetColorEnvelope(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.ColorEnvelope);
        }

        /// <summary>
        /// Gets a colorEnvelope.
        /// </summary>
        /// <value>The colorEnvelope.</value>
        public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorEnvelope ColorEnvelope
        {
            // Maps ColorEnvelope to the Java getter with the same name.
            [Register("getColorEnvelope", "()Lcom/telmelor/colorpickerview/ColorEnvelope;", "GetGetColorEnvelopeHandler")]
            get
            {
                // Fetches the envelope object from Java.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getColorEnvelope.()Lcom/telmelor/colorpickerview/ColorEnvelope;", this, null);
                // Wraps the result and releases the local reference. Each call asks Java again, so
                // two reads can return different envelopes after the color changes.
                global::Com.Telmelor.Colorpickerview.ColorEnvelope __ret = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorEnvelope>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                return __ret;
            }
        }

        /// <summary>
        /// Delegate cache for the debounce duration getter callback.
        /// </summary>
        static Delegate cb_getDebounceDuration;
        /// <summary>
        /// Builds the delegate for getDebounceDuration overrides, whose result is a 64-bit value.
        /// </summary>
        static Delegate GetGetDebounceDurationHandler()
        {
            if (cb_getDebounceDuration == null)
                cb_getDebounceDuration = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, long>(n_GetDebounceDuration));
            return cb_getDebounceDuration;
        }

        /// <summary>
        /// Returns the managed long to Java unchanged. J in the JNI signature is the 64-bit integer
        /// code.
        /// </summary>
        static long n_GetDebounceDuration(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.DebounceDuration;
        }

        /// <summary>
        /// Delegate cache for the debounce duration setter callback.
        /// </summary>
        static Delegate cb_setDebounceDuration_J;
        /// <summary>
        /// Factory for setDebounceDuration overrides. The delegate takes a long argument.
        /// </summary>
        static Delegate GetSetDebounceDuration_JHandler()
        {
            if (cb_setDebounceDuration_J == null)
                cb_setDebounceDuration_J = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, long>(n_SetDebounceDuration_J));
            return cb_setDebounceDuration_J;
        }

        /// <summary>
        /// Java passes the new duration as a primitive, so only the target view needs unwrapping.
        /// </summary>
        static void n_SetDebounceDuration_J(IntPtr jnienv, IntPtr native__this, long debounceDuration)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.DebounceDuration = debounceDuration;
        }

        /// <summary>
        /// Gets or sets the debounce duration.
        /// </summary>
        /// <value>The debounce duration.</value>
        public virtual unsafe long DebounceDuration
        {
            [Register("getDebounceDuration", "()J", "GetGetDebounceDurationHandler")]
            get
            {
                // Reads the duration through the Int64 invoke helper.
                long __ret = _members.InstanceMethods.InvokeVirtualInt64Method("getDebounceDuration.()J", this, null);
                return __ret;
            }
            [Register("setDebounceDuration", "(J)V", "GetSetDebounceDuration_JHandler")]
            set
            {
                // A single primitive slot carries the new duration.
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                __args[0] = new global::Java.Interop.JniArgumentValue(value);
                // Forwards the value to Java, with no range check on the managed side.
                _members.InstanceMethods.InvokeVirtualVoidMethod("setDebounceDuration.(J)V", this, __args);
            }
        }

        /// <summary>
        /// Delegate cache for the flag view getter callback.
        /// </summary>
        static Delegate cb_getFlagView;
        /// <summary>
        /// Factory for getFlagView overrides.
        /// </summary>
        static Delegate GetGetFlagViewHandler()
        {
            if (cb_getFlagView == null)
                cb_getFlagView = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetFlagView));
            return cb_getFlagView;
        }

        /// <summary>
        /// Returns the overriding subclass's flag view to Java as a new local reference.
        /// </summary>
        static IntPtr n_GetFlagView(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.FlagView);
        }

        /// <summary>
        /// Delegate cache for the flag view setter callback.
        /// </summary>
        static Delegate cb_setFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_;
        /// <summary>
        /// Factory for setFlagView overrides, built on first request.
        /// </summary>
        static Delegate GetSetFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_Handler()
        {
            if (cb_setFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_ == null)
                cb_setFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_SetFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_));
            return cb_setFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_;
        }

        /// <summary>
        /// Unwraps the target view and the incoming flag view, then assigns the managed property.
        /// </summary>
        static void n_SetFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_(IntPtr jnienv, IntPtr native__this, IntPtr native_flagView)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The flag view handle belongs to Java's frame, so it is wrapped with DoNotTransfer.
            var flagView = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView>(native_flagView, JniHandleOwnership.DoNotTransfer);
            __this.FlagView = flagView;
        }

        /// <summary>
        /// Gets or sets a flagView.
        /// </summary>
        /// <value>The flagView.</value>
        public virtual unsafe global::Com.Telmelor.Colorpickerview.Flag.FlagView FlagView
        {
            [Register("getFlagView", "()Lcom/telmelor/colorpickerview/flag/FlagView;", "GetGetFlagViewHandler")]
            get
            {
                // Reads the flag view from Java. A view with no flag set yields null here if Java
                // returns null.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getFlagView.()Lcom/telmelor/colorpickerview/flag/FlagView;", this, null);
                global::Com.Telmelor.Colorpickerview.Flag.FlagView __ret = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                return __ret;
            }
            [Register("setFlagView", "(Lcom/telmelor/colorpickerview/flag/FlagView;)V", "GetSetFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_Handler")]
            set
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                // Passes the new flag view's handle. null clears it on the Java side as far as
                // this call is concerned, since a null reference is sent.
                __args[0] = new global::Java.Interop.JniArgumentValue((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object)value).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod("setFlagView.(Lcom/telmelor/colorpickerview/flag/FlagView;)V", this, __args);
            }
        }

        /// <summary>
        /// Delegate cache for the preference name getter callback.
        /// </summary>
        static Delegate cb_getPreferenceName;
        /// <summary>
        /// Factory for getPreferenceName overrides.
        /// </summary>
        static Delegate GetGetPreferenceNameHandler()
        {
            if (cb_getPreferenceName == null)
                cb_getPreferenceName = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetPreferenceName));
            return cb_getPreferenceName;
        }

        /// <summary>
        /// Creates a new Java string from the managed value for Java to receive as the return
        /// value. The reference is not deleted here, because Java takes it as the result.
        /// </summary>
        static IntPtr n_GetPreferenceName(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.PreferenceName);
        }

        /// <summary>
        /// Delegate cache for the preference name setter callback.
        /// </summary>
        static Delegate cb_setPreferenceName_Ljava_lang_String_;
        /// <summary>
        /// Factory for setPreferenceName overrides.
        /// </summary>
        static Delegate GetSetPreferenceName_Ljava_lang_String_Handler()
        {
            if (cb_setPreferenceName_Ljava_lang_String_ == null)
                cb_setPreferenceName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_SetPreferenceName_Ljava_lang_String_));
            return cb_setPreferenceName_Ljava_lang_String_;
        }

        /// <summary>
        /// Converts the incoming Java string into a managed string before assigning the property.
        /// </summary>
        static void n_SetPreferenceName_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_preferenceName)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // DoNotTransfer leaves the argument's reference to Java. The managed string is a
            // separate copy of its characters.
            var preferenceName = JNIEnv.GetString(native_preferenceName, JniHandleOwnership.DoNotTransfer);
            __this.PreferenceName = preferenceName;
        }

        /// <summary>
        /// Gets or sets a preferenceName.
        /// </summary>
        /// <value>The preferenceName.</value>
        public virtual unsafe string PreferenceName
        {
            [Register("getPreferenceName", "()Ljava/lang/String;", "GetGetPreferenceNameHandler")]
            get
            {
                // Calls the Java getter, which returns a string reference.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getPreferenceName.()Ljava/lang/String;", this, null);
                // Converts the reference into a managed string and releases the local reference in
                // the same step. A null Java string gives null.
                return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            [Register("setPreferenceName", "(Ljava/lang/String;)V", "GetSetPreferenceName_Ljava_lang_String_Handler")]
            set
            {
                // Creates a local Java string for the argument. This reference belongs to the
                // managed side, so it has to be deleted after the call.
                IntPtr native_preferenceName = JNIEnv.NewString(value);
                // The try block guarantees the local reference is deleted even if the Java setter
                // throws.
                try
                {
                    global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                    __args[0] = new global::Java.Interop.JniArgumentValue(native_preferenceName);
                    _members.InstanceMethods.InvokeVirtualVoidMethod("setPreferenceName.(Ljava/lang/String;)V", this, __args);
                }
                finally
                {
                    // Frees the temporary string reference. Without this, repeated sets would
                    // accumulate local references until the JNI frame ends.
                    JNIEnv.DeleteLocalRef(native_preferenceName);
                }
            }
        }

        /// <summary>
        /// Delegate cache for the pure color getter callback.
        /// </summary>
        static Delegate cb_getPureColor;
        /// <summary>
        /// Factory for getPureColor overrides, returning an int result.
        /// </summary>
        static Delegate GetGetPureColorHandler()
        {
            if (cb_getPureColor == null)
                cb_getPureColor = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, int>(n_GetPureColor));
            return cb_getPureColor;
        }

        /// <summary>
        /// Returns the subclass's pure color to Java as a primitive int.
        /// </summary>
        static int n_GetPureColor(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.PureColor;
        }

        /// <summary>
        /// Delegate cache for the pure color setter callback.
        /// </summary>
        static Delegate cb_setPureColor_I;
        /// <summary>
        /// Factory for setPureColor overrides, taking an int argument.
        /// </summary>
        static Delegate GetSetPureColor_IHandler()
        {
            if (cb_setPureColor_I == null)
                cb_setPureColor_I = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, int>(n_SetPureColor_I));
            return cb_setPureColor_I;
        }

        /// <summary>
        /// Java passes the color as a raw int, so it is assigned to the managed property without
        /// conversion.
        /// </summary>
        static void n_SetPureColor_I(IntPtr jnienv, IntPtr native__this, int color)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.PureColor = color;
        }

        /// <summary>
        /// Gets or sets a pureColor.
        /// </summary>
        /// <value>The pureColor.</value>
        public virtual unsafe int PureColor
        {
            [Register("getPureColor", "()I", "GetGetPureColorHandler")]
            get
            {
                // Reads the pure color through the Int32 helper, separately from Color. This
                // binding does not tie the two values together.
                return _members.InstanceMethods.InvokeVirtualInt32Method("getPureColor.()I", this, null);
            }
            [Register("setPureColor", "(I)V", "GetSetPureColor_IHandler")]
            set
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                // The new color is stored by value in the single argument slot.
                __args[0] = new global::Java.Interop.JniArgumentValue(value);
                _members.InstanceMethods.InvokeVirtualVoidMethod("setPureColor.(I)V", this, __args);
            }
        }

        /// <summary>
        /// Delegate cache for the selected point getter callback.
        /// </summary>
        static Delegate cb_getSelectedPoint;
        /// <summary>
        /// Factory for getSelectedPoint overrides.
        /// </summary>
        static Delegate GetGetSelectedPointHandler()
        {
            if (cb_getSelectedPoint == null)
                cb_getSelectedPoint = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetSelectedPoint));
            return cb_getSelectedPoint;
        }

        /// <summary>
        /// Returns an overriding subclass's point as a local reference.
        /// </summary>
        static IntPtr n_GetSelectedPoint(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.SelectedPoint);
        }

        /// <summary>
        /// Gets a selectedPoint Coordinate.
        /// </summary>
        /// <value>The selectedPoint.</value>
        public virtual unsafe global::Android.Graphics.Point SelectedPoint
        {
            [Register("getSelectedPoint", "()Landroid/graphics/Point;", "GetGetSelectedPointHandler")]
            get
            {
                // Fetches the point object from Java.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getSelectedPoint.()Landroid/graphics/Point;", this, null);
                // Wraps the result as Android.Graphics.Point. The managed object is a peer of the
                // Java point, so changing its fields changes that Java object.
                global::Android.Graphics.Point __ret = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                return __ret;
            }
        }

        /// <summary>
        /// Delegate cache for the selector X getter callback.
        /// </summary>
        static Delegate cb_getSelectorX;
        /// <summary>
        /// Factory for getSelectorX overrides, with a float result.
        /// </summary>
        static Delegate GetGetSelectorXHandler()
        {
            if (cb_getSelectorX == null)
                cb_getSelectorX = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, float>(n_GetSelectorX));
            return cb_getSelectorX;
        }

        /// <summary>
        /// Returns the subclass's X coordinate to Java as a primitive float.
        /// </summary>
        static float n_GetSelectorX(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.SelectorX;
        }

        /// <summary>
        /// The selector's horizontal position, read from Java on every access. It is a float, while
        /// SetSelectorPoint and SetCoordinate take ints.
        /// </summary>
        public virtual unsafe float SelectorX
        {
            [Register("getSelectorX", "()F", "GetGetSelectorXHandler")]
            get
            {
                // F is the JNI code for float, so the Single invoke helper is used here.
                return _members.InstanceMethods.InvokeVirtualSingleMethod("getSelectorX.()F", this, null);
            }
        }

        /// <summary>
        /// Delegate cache for the selector Y getter callback.
        /// </summary>
        static Delegate cb_getSelectorY;
        /// <summary>
        /// Factory for getSelectorY overrides.
        /// </summary>
        static Delegate GetGetSelectorYHandler()
        {
            if (cb_getSelectorY == null)
                cb_getSelectorY = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, float>(n_GetSelectorY));
            return cb_getSelectorY;
        }

        /// <summary>
        /// Returns the subclass's Y coordinate to Java.
        /// </summary>
        static float n_GetSelectorY(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.SelectorY;
        }

        /// <summary>
        /// Vertical counterpart of SelectorX, also read straight from Java as a float.
        /// </summary>
        public virtual unsafe float SelectorY
        {
            [Register("getSelectorY", "()F", "GetGetSelectorYHandler")]
            get
            {
                // Calls the Java getter with no arguments and returns its float.
                return _members.InstanceMethods.InvokeVirtualSingleMethod("getSelectorY.()F", this, null);
            }
        }

        /// <summary>
        /// Delegate cache for the attachAlphaSlider callback.
        /// </summary>
        static Delegate cb_attachAlphaSlider_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_;
        /// <summary>
        /// Factory for AttachAlphaSlider overrides.
        /// </summary>
        static Delegate GetAttachAlphaSlider_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_Handler()
        {
            if (cb_attachAlphaSlider_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_ == null)
                cb_attachAlphaSlider_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_AttachAlphaSlider_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_));
            return cb_attachAlphaSlider_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_;
        }

        /// <summary>
        /// Unwraps the view and the slide bar, then runs the managed method so that a subclass
        /// override takes effect.
        /// </summary>
        static void n_AttachAlphaSlider_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_(IntPtr jnienv, IntPtr native__this, IntPtr native_alphaSlideBar)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var alphaSlideBar = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaSlideBar>(native_alphaSlideBar, JniHandleOwnership.DoNotTransfer);
            __this.AttachAlphaSlider(alphaSlideBar);
        }

        /// <summary>
        /// Forwards a slide bar to the Java view. What attaching does is decided entirely by the
        /// Java method.
        /// </summary>
        [Register("attachAlphaSlider", "(Lcom/telmelor/colorpickerview/sliders/AlphaSlideBar;)V", "GetAttachAlphaSlider_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_Handler")]
        public virtual unsafe void AttachAlphaSlider(global::Com.Telmelor.Colorpickerview.Sliders.AlphaSlideBar alphaSlideBar)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
            // A null slide bar becomes a null Java argument. This code does not check for null.
            __args[0] = new global::Java.Interop.JniArgumentValue((alphaSlideBar == null) ? IntPtr.Zero : ((global::Java.Lang.Object)alphaSlideBar).Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod("attachAlphaSlider.(Lcom/telmelor/colorpickerview/sliders/AlphaSlideBar;)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the attachBrightnessSlider callback.
        /// </summary>
        static Delegate cb_attachBrightnessSlider_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_;
        /// <summary>
        /// Factory for AttachBrightnessSlider overrides.
        /// </summary>
        static Delegate GetAttachBrightnessSlider_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_Handler()
        {
            if (cb_attachBrightnessSlider_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_ == null)
                cb_attachBrightnessSlider_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_AttachBrightnessSlider_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_));
            return cb_attachBrightnessSlider_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_;
        }

        /// <summary>
        /// Unwraps the view and the brightness slide bar for the managed call.
        /// </summary>
        static void n_AttachBrightnessSlider_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_(IntPtr jnienv, IntPtr native__this, IntPtr native_brightnessSlider)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var brightnessSlider = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar>(native_brightnessSlider, JniHandleOwnership.DoNotTransfer);
            __this.AttachBrightnessSlider(brightnessSlider);
        }

        /// <summary>
        /// Passes the brightness slide bar to Java. The BrightnessSlider getter reads back whatever
        /// Java then holds.
        /// </summary>
        [Register("attachBrightnessSlider", "(Lcom/telmelor/colorpickerview/sliders/BrightnessSlideBar;)V", "GetAttachBrightnessSlider_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_Handler")]
        public virtual unsafe void AttachBrightnessSlider(global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar brightnessSlider)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
            // A null slider is sent as a null reference.
            __args[0] = new global::Java.Interop.JniArgumentValue((brightnessSlider == null) ? IntPtr.Zero : ((global::Java.Lang.Object)brightnessSlider).Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod("attachBrightnessSlider.(Lcom/telmelor/colorpickerview/sliders/BrightnessSlideBar;)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the fireColorListener callback.
        /// </summary>
        static Delegate cb_fireColorListener_IZ;
        /// <summary>
        /// Factory for FireColorListener overrides. The delegate takes an int and a bool after the
        /// two JNI pointers.
        /// </summary>
        static Delegate GetFireColorListener_IZHandler()
        {
            if (cb_fireColorListener_IZ == null)
                cb_fireColorListener_IZ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, int, bool>(n_FireColorListener_IZ));
            return cb_fireColorListener_IZ;
        }

        /// <summary>
        /// Java calls this when a subclass overrides FireColorListener. Both arguments are
        /// primitives and are passed through unchanged.
        /// </summary>
        static void n_FireColorListener_IZ(IntPtr jnienv, IntPtr native__this, int color, bool fromUser)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.FireColorListener(color, fromUser);
        }

        /// <summary>
        /// Fires a color changes to a colorListener.
        /// </summary>
        /// <param name="color">A color value.</param>
        /// <param name="fromUser">A condition for touch event.</param>
        [Register("fireColorListener", "(IZ)V", "GetFireColorListener_IZHandler")]
        public virtual unsafe void FireColorListener(int color, bool fromUser)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[2];
            // The color goes into slot 0. For example, FireColorListener(color, true) fills slot 0
            // with the int and slot 1 with true, which is the order the signature expects.
            __args[0] = new global::Java.Interop.JniArgumentValue(color);
            __args[1] = new global::Java.Interop.JniArgumentValue(fromUser);
            // Forwards to the Java method. Any listener call it makes runs inside that Java code.
            _members.InstanceMethods.InvokeVirtualVoidMethod("fireColorListener.(IZ)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the getColorFromBitmap callback.
        /// </summary>
        static Delegate cb_getColorFromBitmap_FF;
        /// <summary>
        /// Factory for GetColorFromBitmap overrides, with two float arguments and an int result.
        /// </summary>
        static Delegate GetGetColorFromBitmap_FFHandler()
        {
            if (cb_getColorFromBitmap_FF == null)
                cb_getColorFromBitmap_FF = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, float, float, int>(n_GetColorFromBitmap_FF));
            return cb_getColorFromBitmap_FF;
        }

        /// <summary>
        /// Java enters here so that a subclass's GetColorFromBitmap can supply the color for a
        /// coordinate pair.
        /// </summary>
        static int n_GetColorFromBitmap_FF(IntPtr jnienv, IntPtr native__this, float x, float y)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.GetColorFromBitmap(x, y);
        }

        /// <summary>
        /// Gets a color from palettes from x point and y point.
        /// </summary>
        /// <returns>A color.</returns>
        /// <param name="x">Point x value.</param>
        /// <param name="y">Point y value.</param>
        [Register("getColorFromBitmap", "(FF)I", "GetGetColorFromBitmap_FFHandler")]
        protected virtual unsafe int GetColorFromBitmap(float x, float y)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[2];
            // x and y are stored in signature order (FF), x first.
            __args[0] = new global::Java.Interop.JniArgumentValue(x);
            __args[1] = new global::Java.Interop.JniArgumentValue(y);
            // Returns Java's int result directly through the Int32 helper.
            int __ret = _members.InstanceMethods.InvokeVirtualInt32Method("getColorFromBitmap.(FF)I", this, __args);
            return __ret;
        }

        /// <summary>
        /// Delegate cache for the moveSelectorPoint callback.
        /// </summary>
        static Delegate cb_moveSelectorPoint_III;
        /// <summary>
        /// Factory for MoveSelectorPoint overrides, taking three ints.
        /// </summary>
        static Delegate GetMoveSelectorPoint_IIIHandler()
        {
            if (cb_moveSelectorPoint_III == null)
                cb_moveSelectorPoint_III = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, int, int, int>(n_MoveSelectorPoint_III));
            return cb_moveSelectorPoint_III;
        }

        /// <summary>
        /// Passes x, y and color straight to the managed method.
        /// </summary>
        static void n_MoveSelectorPoint_III(IntPtr jnienv, IntPtr native__this, int x, int y, int color)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.MoveSelectorPoint(x, y, color);
        }

        /// <summary>
        /// Moves a selectorPoint to a customized position with customized color.
        /// </summary>
        /// <param name="x">x point.</param>
        /// <param name="y">y point.</param>
        /// <param name="color">A reference value of the a selector, It means the result color.</param>
        [Register("moveSelectorPoint", "(III)V", "GetMoveSelectorPoint_IIIHandler")]
        public virtual unsafe void MoveSelectorPoint(int x, int y, int color)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[3];
            __args[0] = new global::Java.Interop.JniArgumentValue(x);
            __args[1] = new global::Java.Interop.JniArgumentValue(y);
            __args[2] = new global::Java.Interop.JniArgumentValue(color);
            // Forwards the move to Java. The coordinates are ints here, while SelectorX and
            // SelectorY report floats.
            _members.InstanceMethods.InvokeVirtualVoidMethod("moveSelectorPoint.(III)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the onCreateByBuilder callback.
        /// </summary>
        static Delegate cb_onCreateByBuilder_Lcom_telmelor_colorpickerview_ColorPickerView_Builder_;
        /// <summary>
        /// Factory for OnCreateByBuilder overrides.
        /// </summary>
        static Delegate GetOnCreateByBuilder_Lcom_telmelor_colorpickerview_ColorPickerView_Builder_Handler()
        {
            if (cb_onCreateByBuilder_Lcom_telmelor_colorpickerview_ColorPickerView_Builder_ == null)
                cb_onCreateByBuilder_Lcom_telmelor_colorpickerview_ColorPickerView_Builder_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_OnCreateByBuilder_Lcom_telmelor_colorpickerview_ColorPickerView_Builder_));
            return cb_onCreateByBuilder_Lcom_telmelor_colorpickerview_ColorPickerView_Builder_;
        }

        /// <summary>
        /// Unwraps the builder Java passes in, so that a subclass override receives a managed
        /// Builder.
        /// </summary>
        static void n_OnCreateByBuilder_Lcom_telmelor_colorpickerview_ColorPickerView_Builder_(IntPtr jnienv, IntPtr native__this, IntPtr native_builder)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Resolves the nested Builder binding below. The Java side knows it by the $Builder
            // inner-class name.
            var builder = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder>(native_builder, JniHandleOwnership.DoNotTransfer);
            __this.OnCreateByBuilder(builder);
        }

        /// <summary>
        /// Sets up a colorPickerView with a builder.
        /// </summary>
        /// <param name="builder">An instance of ColorPickerView.Builder.</param>
        [Register("onCreateByBuilder", "(Lcom/telmelor/colorpickerview/ColorPickerView$Builder;)V", "GetOnCreateByBuilder_Lcom_telmelor_colorpickerview_ColorPickerView_Builder_Handler")]
        protected virtual unsafe void OnCreateByBuilder(global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder builder)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
            // Builder derives from Java.Lang.Object, so its Handle is used without the cast that
            // the interface arguments need.
            __args[0] = new global::Java.Interop.JniArgumentValue((builder == null) ? IntPtr.Zero : builder.Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod("onCreateByBuilder.(Lcom/telmelor/colorpickerview/ColorPickerView$Builder;)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the onDestroy callback.
        /// </summary>
        static Delegate cb_onDestroy;
        /// <summary>
        /// Factory for OnDestroy overrides, which take no arguments.
        /// </summary>
        static Delegate GetOnDestroyHandler()
        {
            if (cb_onDestroy == null)
                cb_onDestroy = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr>(n_OnDestroy));
            return cb_onDestroy;
        }

        /// <summary>
        /// Runs the managed OnDestroy when Java calls onDestroy on an overriding subclass.
        /// </summary>
        static void n_OnDestroy(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnDestroy();
        }

        /// <summary>
        /// Destroys all references in colorPickerView.
        /// </summary>
        [Register("onDestroy", "()V", "GetOnDestroyHandler")]
        public virtual unsafe void OnDestroy()
        {
            // Calls Java with a null argument block, since the method takes no parameters. The
            // managed wrapper itself is not disposed here.
            _members.InstanceMethods.InvokeVirtualVoidMethod("onDestroy.()V", this, null);
        }

        /// <summary>
        /// Delegate cache for the removeLifecycleOwner callback.
        /// </summary>
        static Delegate cb_removeLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_;
        /// <summary>
        /// Factory for RemoveLifecycleOwner overrides.
        /// </summary>
        static Delegate GetRemoveLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_Handler()
        {
            if (cb_removeLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_ == null)
                cb_removeLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_RemoveLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_));
            return cb_removeLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_;
        }

        /// <summary>
        /// Unwraps the lifecycle owner interface for the managed call.
        /// </summary>
        static void n_RemoveLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_(IntPtr jnienv, IntPtr native__this, IntPtr native_lifecycleOwner)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // GetObject can return an interface type, so any bound Java object implementing the
            // lifecycle-owner interface can come through here.
            var lifecycleOwner = global::Java.Lang.Object.GetObject<global::AndroidX.Lifecycle.ILifecycleOwner>(native_lifecycleOwner, JniHandleOwnership.DoNotTransfer);
            __this.RemoveLifecycleOwner(lifecycleOwner);
        }

        /// <summary>
        /// Remove a lifecycleOwner from view's lifecycle.
        /// </summary>
        /// <param name="lifecycleOwner">A lifecycleOwner.</param>
        [Register("removeLifecycleOwner", "(Landroidx/lifecycle/LifecycleOwner;)V", "GetRemoveLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_Handler")]
        public virtual unsafe void RemoveLifecycleOwner(global::AndroidX.Lifecycle.ILifecycleOwner lifecycleOwner)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
            // The interface is cast to Java.Lang.Object to reach its handle. This cast throws if
            // the owner is a managed object that is not a Java peer.
            __args[0] = new global::Java.Interop.JniArgumentValue((lifecycleOwner == null) ? IntPtr.Zero : ((global::Java.Lang.Object)lifecycleOwner).Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod("removeLifecycleOwner.(Landroidx/lifecycle/LifecycleOwner;)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the selectByHsv callback.
        /// </summary>
        static Delegate cb_selectByHsv_I;
        /// <summary>
        /// Factory for SelectByHsv overrides.
        /// </summary>
        static Delegate GetSelectByHsv_IHandler()
        {
            if (cb_selectByHsv_I == null)
                cb_selectByHsv_I = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, int>(n_SelectByHsv_I));
            return cb_selectByHsv_I;
        }

        /// <summary>
        /// Passes the int color from Java to the managed method.
        /// </summary>
        static void n_SelectByHsv_I(IntPtr jnienv, IntPtr native__this, int color)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.SelectByHsv(color);
        }

        /// <summary>
        /// Selects a selector by user color and make the "fromUser" condition as false.
        /// </summary>
        /// <param name="color">A reference value of the selector, It means the result color.</param>
        [Register("selectByHsv", "(I)V", "GetSelectByHsv_IHandler")]
        public virtual unsafe void SelectByHsv(int color)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
            __args[0] = new global::Java.Interop.JniArgumentValue(color);
            _members.InstanceMethods.InvokeVirtualVoidMethod("selectByHsv.(I)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the selectCenter callback.
        /// </summary>
        static Delegate cb_selectCenter;
        /// <summary>
        /// Factory for SelectCenter overrides.
        /// </summary>
        static Delegate GetSelectCenterHandler()
        {
            if (cb_selectCenter == null)
                cb_selectCenter = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr>(n_SelectCenter));
            return cb_selectCenter;
        }

        /// <summary>
        /// Runs the managed SelectCenter on the view Java calls it on.
        /// </summary>
        static void n_SelectCenter(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.SelectCenter();
        }

        /// <summary>
        /// Selects a selector to the center point of the colorPickerView.
        /// </summary>
        [Register("selectCenter", "()V", "GetSelectCenterHandler")]
        public virtual unsafe void SelectCenter()
        {
            // A no-argument call, so null is passed for the argument block.
            _members.InstanceMethods.InvokeVirtualVoidMethod("selectCenter.()V", this, null);
        }

        /// <summary>
        /// Gets or sets a colorListener.
        /// </summary>
        /// <value>The colorListener.</value>
        [Register("colorListener")]
        public global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener ColorListener
        {
            get
            {
                // The lookup key joins the field name and its JNI type with a dot. The result is a
                // local reference to the current field value.
                var __v = _members.InstanceFields.GetObjectValue("colorListener.Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;", this);
                // Wraps the field value as the listener interface and releases the local
                // reference. An unset field gives null.
                return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener>(__v.Handle, JniHandleOwnership.TransferLocalRef);
            }
            set
            {
                // Makes a local reference for the new value. A null listener gives a zero handle,
                // which clears the field.
                IntPtr native_value = JNIEnv.ToLocalJniHandle(value);
                try
                {
                    // Stores the reference in the Java field. The field keeps the object reachable
                    // by itself, so the local reference can be dropped afterward.
                    _members.InstanceFields.SetValue("colorListener.Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;", this, new global::Java.Interop.JniObjectReference(native_value));
                }
                finally
                {
                    // Deletes the temporary local reference whether or not the field write
                    // succeeded.
                    JNIEnv.DeleteLocalRef(native_value);
                }
            }
        }

        /// <summary>
        /// Delegate cache for the setColorListener callback.
        /// </summary>
        static Delegate cb_setColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_;
        /// <summary>
        /// Factory for SetColorListener overrides.
        /// </summary>
        static Delegate GetSetColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_Handler()
        {
            if (cb_setColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_ == null)
                cb_setColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_SetColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_));
            return cb_setColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_;
        }

        /// <summary>
        /// Unwraps the listener Java passes and calls the managed SetColorListener.
        /// </summary>
        static void n_SetColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_colorListener)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var colorListener = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener>(native_colorListener, JniHandleOwnership.DoNotTransfer);
            __this.SetColorListener(colorListener);
        }

        /// <summary>
        /// Calls Java's setColorListener method, unlike the ColorListener property, which writes
        /// the field directly.
        /// </summary>
        [Register("setColorListener", "(Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)V", "GetSetColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_Handler")]
        public virtual unsafe void SetColorListener(global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener colorListener)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
            // A null listener is sent as a null reference.
            __args[0] = new global::Java.Interop.JniArgumentValue((colorListener == null) ? IntPtr.Zero : ((global::Java.Lang.Object)colorListener).Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod("setColorListener.(Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the setCoordinate callback.
        /// </summary>
        static Delegate cb_setCoordinate_II;
        /// <summary>
        /// Factory for SetCoordinate overrides, with two int arguments.
        /// </summary>
        static Delegate GetSetCoordinate_IIHandler()
        {
            if (cb_setCoordinate_II == null)
                cb_setCoordinate_II = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, int, int>(n_SetCoordinate_II));
            return cb_setCoordinate_II;
        }

        /// <summary>
        /// Passes x and y from Java to the managed method.
        /// </summary>
        static void n_SetCoordinate_II(IntPtr jnienv, IntPtr native__this, int x, int y)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.SetCoordinate(x, y);
        }

        /// <summary>
        /// Sets a coordinate x and y.
        /// </summary>
        /// <param name="x">A coordinate x.</param>
        /// <param name="y">A coordinate y.</param>
        [Register("setCoordinate", "(II)V", "GetSetCoordinate_IIHandler")]
        public virtual unsafe void SetCoordinate(int x, int y)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[2];
            __args[0] = new global::Java.Interop.JniArgumentValue(x);
            __args[1] = new global::Java.Interop.JniArgumentValue(y);
            // Forwards both ints to Java in signature order (II).
            _members.InstanceMethods.InvokeVirtualVoidMethod("setCoordinate.(II)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the setLifecycleOwner callback.
        /// </summary>
        static Delegate cb_setLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_;
        /// <summary>
        /// Factory for SetLifecycleOwner overrides.
        /// </summary>
        static Delegate GetSetLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_Handler()
        {
            if (cb_setLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_ == null)
                cb_setLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_SetLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_));
            return cb_setLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_;
        }

        /// <summary>
        /// Unwraps the lifecycle owner for the managed method.
        /// </summary>
        static void n_SetLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_(IntPtr jnienv, IntPtr native__this, IntPtr native_lifecycleOwner)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var lifecycleOwner = global::Java.Lang.Object.GetObject<global::AndroidX.Lifecycle.ILifecycleOwner>(native_lifecycleOwner, JniHandleOwnership.DoNotTransfer);
            __this.SetLifecycleOwner(lifecycleOwner);
        }

        /// <summary>
        /// Sets a lifecycleOwner of the view's lifecycle.
        /// </summary>
        /// <param name="lifecycleOwner">A lifecycleOwner.</param>
        [Register("setLifecycleOwner", "(Landroidx/lifecycle/LifecycleOwner;)V", "GetSetLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_Handler")]
        public virtual unsafe void SetLifecycleOwner(global::AndroidX.Lifecycle.ILifecycleOwner lifecycleOwner)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
            __args[0] = new global::Java.Interop.JniArgumentValue((lifecycleOwner == null) ? IntPtr.Zero : ((global::Java.Lang.Object)lifecycleOwner).Handle);
            // Forwards the owner to Java. The view also implements the lifecycle-observer
            // interface, so how the two are connected is left to the Java method.
            _members.InstanceMethods.InvokeVirtualVoidMethod("setLifecycleOwner.(Landroidx/lifecycle/LifecycleOwner;)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the setPaletteDrawable callback.
        /// </summary>
        static Delegate cb_setPaletteDrawable_Landroid_graphics_drawable_Drawable_;
        /// <summary>
        /// Factory for SetPaletteDrawable overrides.
        /// </summary>
        static Delegate GetSetPaletteDrawable_Landroid_graphics_drawable_Drawable_Handler()
        {
            if (cb_setPaletteDrawable_Landroid_graphics_drawable_Drawable_ == null)
                cb_setPaletteDrawable_Landroid_graphics_drawable_Drawable_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_SetPaletteDrawable_Landroid_graphics_drawable_Drawable_));
            return cb_setPaletteDrawable_Landroid_graphics_drawable_Drawable_;
        }

        /// <summary>
        /// Unwraps the drawable argument and calls the managed method.
        /// </summary>
        static void n_SetPaletteDrawable_Landroid_graphics_drawable_Drawable_(IntPtr jnienv, IntPtr native__this, IntPtr native_drawable)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var drawable = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable>(native_drawable, JniHandleOwnership.DoNotTransfer);
            __this.SetPaletteDrawable(drawable);
        }

        /// <summary>
        /// Sets a palette drawable.
        /// </summary>
        /// <param name="drawable">Drawable palette.</param>
        [Register("setPaletteDrawable", "(Landroid/graphics/drawable/Drawable;)V", "GetSetPaletteDrawable_Landroid_graphics_drawable_Drawable_Handler")]
        public virtual unsafe void SetPaletteDrawable(global::Android.Graphics.Drawables.Drawable drawable)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
            // Drawable is a class binding, so its Handle is read directly. A null drawable becomes
            // a null Java argument.
            __args[0] = new global::Java.Interop.JniArgumentValue((drawable == null) ? IntPtr.Zero : drawable.Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod("setPaletteDrawable.(Landroid/graphics/drawable/Drawable;)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the setSelectorDrawable callback.
        /// </summary>
        static Delegate cb_setSelectorDrawable_Landroid_graphics_drawable_Drawable_;
        /// <summary>
        /// Factory for SetSelectorDrawable overrides.
        /// </summary>
        static Delegate GetSetSelectorDrawable_Landroid_graphics_drawable_Drawable_Handler()
        {
            if (cb_setSelectorDrawable_Landroid_graphics_drawable_Drawable_ == null)
                cb_setSelectorDrawable_Landroid_graphics_drawable_Drawable_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_SetSelectorDrawable_Landroid_graphics_drawable_Drawable_));
            return cb_setSelectorDrawable_Landroid_graphics_drawable_Drawable_;
        }

        /// <summary>
        /// Unwraps the selector drawable for the managed call.
        /// </summary>
        static void n_SetSelectorDrawable_Landroid_graphics_drawable_Drawable_(IntPtr jnienv, IntPtr native__this, IntPtr native_drawable)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var drawable = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable>(native_drawable, JniHandleOwnership.DoNotTransfer);
            __this.SetSelectorDrawable(drawable);
        }

        /// <summary>
        /// Sets a selectorDrawable.
        /// </summary>
        /// <param name="drawable">A drawable selector.</param>
        [Register("setSelectorDrawable", "(Landroid/graphics/drawable/Drawable;)V", "GetSetSelectorDrawable_Landroid_graphics_drawable_Drawable_Handler")]
        public virtual unsafe void SetSelectorDrawable(global::Android.Graphics.Drawables.Drawable drawable)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
            __args[0] = new global::Java.Interop.JniArgumentValue((drawable == null) ? IntPtr.Zero : drawable.Handle);
            // Forwards the drawable to Java. The view keeps no managed copy of it.
            _members.InstanceMethods.InvokeVirtualVoidMethod("setSelectorDrawable.(Landroid/graphics/drawable/Drawable;)V", this, __args);
        }

        /// <summary>
        /// Delegate cache for the setSelectorPoint callback.
        /// </summary>
        static Delegate cb_setSelectorPoint_II;
        /// <summary>
        /// Factory for SetSelectorPoint overrides.
        /// </summary>
        static Delegate GetSetSelectorPoint_IIHandler()
        {
            if (cb_setSelectorPoint_II == null)
                cb_setSelectorPoint_II = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, int, int>(n_SetSelectorPoint_II));
            return cb_setSelectorPoint_II;
        }

        /// <summary>
        /// Passes the two int coordinates from Java to the managed method.
        /// </summary>
        static void n_SetSelectorPoint_II(IntPtr jnienv, IntPtr native__this, int x, int y)
        {
            var __this = global::Java.Lang.Object.GetObject<ColorPickerViewDotNet>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.SetSelectorPoint(x, y);
        }

        /// <summary>
        /// Sets the selector position through Java. Compare MoveSelectorPoint, which also passes a
        /// color.
        /// </summary>
        [Register("setSelectorPoint", "(II)V", "GetSetSelectorPoint_IIHandler")]
        public virtual unsafe void SetSelectorPoint(int x, int y)
        {
            global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[2];
            __args[0] = new global::Java.Interop.JniArgumentValue(x);
            __args[1] = new global::Java.Interop.JniArgumentValue(y);
            // Forwards x and y as ints; nothing is validated on the managed side.
            _members.InstanceMethods.InvokeVirtualVoidMethod("setSelectorPoint.(II)V", this, __args);
        }

        #region Nested Classes
        /// <summary>
        /// Binds the Java inner class. The $ in the registered name is how JNI names a nested
        /// class.
        /// </summary>
        [global::Android.Runtime.Register("com/telmelor/colorpickerview/ColorPickerView$Builder", DoNotGenerateAcw = true)]
        public class Builder : global::Java.Lang.Object
        {
            /// <summary>
            /// The builder's own peer-member table. Its method lookups resolve against the builder
            /// class, not the view.
            /// </summary>
            internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers("com/telmelor/colorpickerview/ColorPickerView$Builder", typeof(Builder));

            /// <summary>
            /// Raw JNI class handle for the builder, taken from its member table.
            /// </summary>
            internal static IntPtr class_ref
            {
                get
                {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            /// <summary>
            /// Points the Java.Lang.Object machinery at the builder's member table.
            /// </summary>
            public override global::Java.Interop.JniPeerMembers JniPeerMembers
            {
                get
                {
                    return _members;
                }
            }

            /// <summary>
            /// With ThresholdType below, this decides whether builder calls dispatch virtually or
            /// non-virtually.
            /// </summary>
            protected override IntPtr ThresholdClass
            {
                get
                {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            /// <summary>
            /// When a managed subclass of Builder is in use, calls go non-virtually to the Java
            /// builder methods, so an override calling base does not recurse.
            /// </summary>
            protected override Type ThresholdType
            {
                get
                {
                    return _members.ManagedPeerType;
                }
            }

            /// <summary>
            /// Wraps an existing Java builder, for example one a setter returns, without creating a
            /// new Java object.
            /// </summary>
            protected Builder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Creates a new Java builder for the context. Every later setter configures this one
            /// Java object.
            /// </summary>
            [Register(".ctor", "(Landroid/content/Context;)V", "")]
            public unsafe Builder(global::Android.Content.Context context) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                // Signature of the Java builder constructor that takes a Context.
                const string __id = "(Landroid/content/Context;)V";
                // Skips creation when a Java object already backs this wrapper.
                if (Handle != IntPtr.Zero)
                    return;
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                __args[0] = new global::Java.Interop.JniArgumentValue((context == null) ? IntPtr.Zero : context.Handle);
                // Allocates the Java builder, or a subclass's Java wrapper class when GetType() is
                // a managed subclass.
                var __r = _members.InstanceMethods.StartCreateInstance(__id, GetType(), __args);
                // Takes ownership of the creation reference before the Java constructor runs.
                SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
                // Runs the Java constructor with the context argument.
                _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
            }

            /// <summary>
            /// Delegate cache for the build callback. These are the nested class's own static
            /// fields, separate from the view's fields with similar names.
            /// </summary>
            static Delegate cb_build;
            /// <summary>
            /// Factory for Build overrides on a builder subclass.
            /// </summary>
            static Delegate GetBuildHandler()
            {
                if (cb_build == null)
                    cb_build = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_Build));
                return cb_build;
            }

            /// <summary>
            /// Returns the view built by a subclass's override to Java as a local reference.
            /// </summary>
            static IntPtr n_Build(IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.Build());
            }

            [Register("build", "()Lcom/telmelor/colorpickerview/ColorPickerView;", "GetBuildHandler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet Build()
            {
                // Asks Java to produce the configured view. Settings made through the setters
                // exist only in the Java builder until this call.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("build.()Lcom/telmelor/colorpickerview/ColorPickerView;", this, null);
                // Wraps the returned Java view in a ColorPickerViewDotNet peer and releases the
                // local reference.
                global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet __ret = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                return __ret;
            }

            /// <summary>
            /// Delegate cache for the builder's setActionMode. Unlike the view's setter callback,
            /// it returns a handle for chaining.
            /// </summary>
            static Delegate cb_setActionMode_Lcom_telmelor_colorpickerview_ActionMode_;
            /// <summary>
            /// Factory whose delegate returns IntPtr, because the Java setter returns the builder.
            /// </summary>
            static Delegate GetSetActionMode_Lcom_telmelor_colorpickerview_ActionMode_Handler()
            {
                if (cb_setActionMode_Lcom_telmelor_colorpickerview_ActionMode_ == null)
                    cb_setActionMode_Lcom_telmelor_colorpickerview_ActionMode_ = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr, IntPtr>(n_SetActionMode_Lcom_telmelor_colorpickerview_ActionMode_));
                return cb_setActionMode_Lcom_telmelor_colorpickerview_ActionMode_;
            }

            /// <summary>
            /// Runs the managed setter and returns the builder it gives back, as a local reference
            /// for Java.
            /// </summary>
            static IntPtr n_SetActionMode_Lcom_telmelor_colorpickerview_ActionMode_(IntPtr jnienv, IntPtr native__this, IntPtr native_actionMode)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                var actionMode = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ActionMode>(native_actionMode, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetActionMode(actionMode));
            }

            [Register("setActionMode", "(Lcom/telmelor/colorpickerview/ActionMode;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetActionMode_Lcom_telmelor_colorpickerview_ActionMode_Handler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetActionMode(global::Com.Telmelor.Colorpickerview.ActionMode actionMode)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                __args[0] = new global::Java.Interop.JniArgumentValue((actionMode == null) ? IntPtr.Zero : ((global::Java.Lang.Object)actionMode).Handle);
                // Calls the Java setter. Its signature returns a builder instance.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setActionMode.(Lcom/telmelor/colorpickerview/ActionMode;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                // Wraps the returned builder. When Java returns the same object, the lookup can
                // resolve to the existing managed peer for that handle.
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setAlphaSlideBar.
            /// </summary>
            static Delegate cb_setAlphaSlideBar_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_;
            /// <summary>
            /// Factory for SetAlphaSlideBar overrides on a builder subclass.
            /// </summary>
            static Delegate GetSetAlphaSlideBar_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_Handler()
            {
                if (cb_setAlphaSlideBar_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_ == null)
                    cb_setAlphaSlideBar_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_ = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr, IntPtr>(n_SetAlphaSlideBar_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_));
                return cb_setAlphaSlideBar_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_;
            }

            /// <summary>
            /// Unwraps the slide bar, runs the managed setter and returns the resulting builder
            /// handle.
            /// </summary>
            static IntPtr n_SetAlphaSlideBar_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_(IntPtr jnienv, IntPtr native__this, IntPtr native_alphaSlideBar)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                var alphaSlideBar = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaSlideBar>(native_alphaSlideBar, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetAlphaSlideBar(alphaSlideBar));
            }

            [Register("setAlphaSlideBar", "(Lcom/telmelor/colorpickerview/sliders/AlphaSlideBar;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetAlphaSlideBar_Lcom_telmelor_colorpickerview_sliders_AlphaSlideBar_Handler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetAlphaSlideBar(global::Com.Telmelor.Colorpickerview.Sliders.AlphaSlideBar alphaSlideBar)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                __args[0] = new global::Java.Interop.JniArgumentValue((alphaSlideBar == null) ? IntPtr.Zero : ((global::Java.Lang.Object)alphaSlideBar).Handle);
                // Calls setAlphaSlideBar; the view receives the slide bar only when Build runs on
                // the Java side.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setAlphaSlideBar.(Lcom/telmelor/colorpickerview/sliders/AlphaSlideBar;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setBrightnessSlideBar.
            /// </summary>
            static Delegate cb_setBrightnessSlideBar_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_;
            /// <summary>
            /// Factory for SetBrightnessSlideBar overrides.
            /// </summary>
            static Delegate GetSetBrightnessSlideBar_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_Handler()
            {
                if (cb_setBrightnessSlideBar_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_ == null)
                    cb_setBrightnessSlideBar_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_ = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr, IntPtr>(n_SetBrightnessSlideBar_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_));
                return cb_setBrightnessSlideBar_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_;
            }

            /// <summary>
            /// Unwraps the brightness slide bar and returns the chained builder handle.
            /// </summary>
            static IntPtr n_SetBrightnessSlideBar_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_(IntPtr jnienv, IntPtr native__this, IntPtr native_brightnessSlideBar)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                var brightnessSlideBar = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar>(native_brightnessSlideBar, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetBrightnessSlideBar(brightnessSlideBar));
            }

            /// <param name="brightnessSlideBar">A slidebar for brightness.</param>
            [Register("setBrightnessSlideBar", "(Lcom/telmelor/colorpickerview/sliders/BrightnessSlideBar;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetBrightnessSlideBar_Lcom_telmelor_colorpickerview_sliders_BrightnessSlideBar_Handler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetBrightnessSlideBar(global::Com.Telmelor.Colorpickerview.Sliders.BrightnessSlideBar brightnessSlideBar)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                __args[0] = new global::Java.Interop.JniArgumentValue((brightnessSlideBar == null) ? IntPtr.Zero : ((global::Java.Lang.Object)brightnessSlideBar).Handle);
                // Calls the Java setter with the slide bar handle, or a null reference if none was
                // given.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setBrightnessSlideBar.(Lcom/telmelor/colorpickerview/sliders/BrightnessSlideBar;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setColorListener.
            /// </summary>
            static Delegate cb_setColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_;
            /// <summary>
            /// Factory for SetColorListener overrides on a builder subclass.
            /// </summary>
            static Delegate GetSetColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_Handler()
            {
                if (cb_setColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_ == null)
                    cb_setColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_ = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr, IntPtr>(n_SetColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_));
                return cb_setColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_;
            }

            /// <summary>
            /// Unwraps the listener interface and returns the builder from the managed setter.
            /// </summary>
            static IntPtr n_SetColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_colorPickerViewListener)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                var colorPickerViewListener = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener>(native_colorPickerViewListener, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetColorListener(colorPickerViewListener));
            }

            [Register("setColorListener", "(Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetColorListener_Lcom_telmelor_colorpickerview_listeners_ColorPickerViewListener_Handler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetColorListener(global::Com.Telmelor.Colorpickerview.Listeners.IColorPickerViewListener colorPickerViewListener)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                // The listener interface is cast to Java.Lang.Object to get its handle. Null is
                // sent as a null reference.
                __args[0] = new global::Java.Interop.JniArgumentValue((colorPickerViewListener == null) ? IntPtr.Zero : ((global::Java.Lang.Object)colorPickerViewListener).Handle);
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setColorListener.(Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setDebounceDuration, whose signature takes an int.
            /// </summary>
            static Delegate cb_setDebounceDuration_I;
            /// <summary>
            /// Factory for the int-based duration setter.
            /// </summary>
            static Delegate GetSetDebounceDuration_IHandler()
            {
                if (cb_setDebounceDuration_I == null)
                    cb_setDebounceDuration_I = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, int, IntPtr>(n_SetDebounceDuration_I));
                return cb_setDebounceDuration_I;
            }

            /// <summary>
            /// Passes the int duration through and returns the chained builder handle.
            /// </summary>
            static IntPtr n_SetDebounceDuration_I(IntPtr jnienv, IntPtr native__this, int debounceDuration)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetDebounceDuration(debounceDuration));
            }

            /// <param name="debounceDuration">A deboucing duration for ColorListener.</param>
            [Register("setDebounceDuration", "(I)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetDebounceDuration_IHandler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetDebounceDuration(int debounceDuration)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                // Stores the duration as an int. Values above the int range must be set on the
                // built view's long DebounceDuration instead.
                __args[0] = new global::Java.Interop.JniArgumentValue(debounceDuration);
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setDebounceDuration.(I)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setFlagAlpha.
            /// </summary>
            static Delegate cb_setFlagAlpha_F;
            /// <summary>
            /// Factory for SetFlagAlpha overrides, with a float argument.
            /// </summary>
            static Delegate GetSetFlagAlpha_FHandler()
            {
                if (cb_setFlagAlpha_F == null)
                    cb_setFlagAlpha_F = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, float, IntPtr>(n_SetFlagAlpha_F));
                return cb_setFlagAlpha_F;
            }

            /// <summary>
            /// Passes the float alpha through and returns the builder handle.
            /// </summary>
            static IntPtr n_SetFlagAlpha_F(IntPtr jnienv, IntPtr native__this, float alpha)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetFlagAlpha(alpha));
            }

            /// <summary>
            /// Sends a float alpha to the Java builder. Any range rules for it are applied in Java,
            /// not here.
            /// </summary>
            [Register("setFlagAlpha", "(F)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetFlagAlpha_FHandler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetFlagAlpha(float alpha)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                __args[0] = new global::Java.Interop.JniArgumentValue(alpha);
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setFlagAlpha.(F)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setFlagView.
            /// </summary>
            static Delegate cb_setFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_;
            /// <summary>
            /// Factory for SetFlagView overrides on a builder subclass.
            /// </summary>
            static Delegate GetSetFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_Handler()
            {
                if (cb_setFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_ == null)
                    cb_setFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_ = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr, IntPtr>(n_SetFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_));
                return cb_setFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_;
            }

            /// <summary>
            /// Unwraps the flag view and returns the chained builder handle.
            /// </summary>
            static IntPtr n_SetFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_(IntPtr jnienv, IntPtr native__this, IntPtr native_flagView)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                var flagView = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Flag.FlagView>(native_flagView, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetFlagView(flagView));
            }

            [Register("setFlagView", "(Lcom/telmelor/colorpickerview/flag/FlagView;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetFlagView_Lcom_telmelor_colorpickerview_flag_FlagView_Handler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetFlagView(global::Com.Telmelor.Colorpickerview.Flag.FlagView flagView)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                // The flag view handle, or a null reference, is passed in one slot.
                __args[0] = new global::Java.Interop.JniArgumentValue((flagView == null) ? IntPtr.Zero : ((global::Java.Lang.Object)flagView).Handle);
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setFlagView.(Lcom/telmelor/colorpickerview/flag/FlagView;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setHeight.
            /// </summary>
            static Delegate cb_setHeight_I;
            /// <summary>
            /// Factory for SetHeight overrides.
            /// </summary>
            static Delegate GetSetHeight_IHandler()
            {
                if (cb_setHeight_I == null)
                    cb_setHeight_I = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, int, IntPtr>(n_SetHeight_I));
                return cb_setHeight_I;
            }

            /// <summary>
            /// Passes the int height through and returns the builder handle.
            /// </summary>
            static IntPtr n_SetHeight_I(IntPtr jnienv, IntPtr native__this, int height)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetHeight(height));
            }

            /// <param name="height">A height size for colorPickerView.</param>
            [Register("setHeight", "(I)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetHeight_IHandler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetHeight(int height)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                __args[0] = new global::Java.Interop.JniArgumentValue(height);
                // Sends the height to Java. SetWidth below is the matching call for the other
                // dimension.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setHeight.(I)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setLifecycleOwner.
            /// </summary>
            static Delegate cb_setLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_;
            /// <summary>
            /// Factory for SetLifecycleOwner overrides on a builder subclass.
            /// </summary>
            static Delegate GetSetLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_Handler()
            {
                if (cb_setLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_ == null)
                    cb_setLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_ = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr, IntPtr>(n_SetLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_));
                return cb_setLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_;
            }

            /// <summary>
            /// Unwraps the lifecycle owner interface and returns the chained builder.
            /// </summary>
            static IntPtr n_SetLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_(IntPtr jnienv, IntPtr native__this, IntPtr native_lifecycleOwner)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                var lifecycleOwner = global::Java.Lang.Object.GetObject<global::AndroidX.Lifecycle.ILifecycleOwner>(native_lifecycleOwner, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetLifecycleOwner(lifecycleOwner));
            }

            [Register("setLifecycleOwner", "(Landroidx/lifecycle/LifecycleOwner;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetLifecycleOwner_Landroidx_lifecycle_LifecycleOwner_Handler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetLifecycleOwner(global::AndroidX.Lifecycle.ILifecycleOwner lifecycleOwner)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                // Casts the interface to Java.Lang.Object for its handle before the call.
                __args[0] = new global::Java.Interop.JniArgumentValue((lifecycleOwner == null) ? IntPtr.Zero : ((global::Java.Lang.Object)lifecycleOwner).Handle);
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setLifecycleOwner.(Landroidx/lifecycle/LifecycleOwner;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setPaletteDrawable.
            /// </summary>
            static Delegate cb_setPaletteDrawable_Landroid_graphics_drawable_Drawable_;
            /// <summary>
            /// Factory for SetPaletteDrawable overrides.
            /// </summary>
            static Delegate GetSetPaletteDrawable_Landroid_graphics_drawable_Drawable_Handler()
            {
                if (cb_setPaletteDrawable_Landroid_graphics_drawable_Drawable_ == null)
                    cb_setPaletteDrawable_Landroid_graphics_drawable_Drawable_ = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr, IntPtr>(n_SetPaletteDrawable_Landroid_graphics_drawable_Drawable_));
                return cb_setPaletteDrawable_Landroid_graphics_drawable_Drawable_;
            }

            /// <summary>
            /// Unwraps the palette drawable and returns the builder handle.
            /// </summary>
            static IntPtr n_SetPaletteDrawable_Landroid_graphics_drawable_Drawable_(IntPtr jnienv, IntPtr native__this, IntPtr native_palette)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                var palette = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable>(native_palette, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetPaletteDrawable(palette));
            }

            /// <param name="palette">A palette drawable.</param>
            [Register("setPaletteDrawable", "(Landroid/graphics/drawable/Drawable;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetPaletteDrawable_Landroid_graphics_drawable_Drawable_Handler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetPaletteDrawable(global::Android.Graphics.Drawables.Drawable palette)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                // Drawable's Handle is read directly; a null palette is sent as a null reference.
                __args[0] = new global::Java.Interop.JniArgumentValue((palette == null) ? IntPtr.Zero : palette.Handle);
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setPaletteDrawable.(Landroid/graphics/drawable/Drawable;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setPreferenceName.
            /// </summary>
            static Delegate cb_setPreferenceName_Ljava_lang_String_;
            /// <summary>
            /// Factory for SetPreferenceName overrides.
            /// </summary>
            static Delegate GetSetPreferenceName_Ljava_lang_String_Handler()
            {
                if (cb_setPreferenceName_Ljava_lang_String_ == null)
                    cb_setPreferenceName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr, IntPtr>(n_SetPreferenceName_Ljava_lang_String_));
                return cb_setPreferenceName_Ljava_lang_String_;
            }

            /// <summary>
            /// Copies the Java string into a managed string, then returns the builder from the
            /// managed setter.
            /// </summary>
            static IntPtr n_SetPreferenceName_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_preferenceName)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                var preferenceName = JNIEnv.GetString(native_preferenceName, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetPreferenceName(preferenceName));
            }

            /// <param name="preferenceName">A preferenceName for identify preferences.</param>
            [Register("setPreferenceName", "(Ljava/lang/String;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetPreferenceName_Ljava_lang_String_Handler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetPreferenceName(string preferenceName)
            {
                // Creates a temporary Java string that the managed side owns until the finally
                // block.
                IntPtr native_preferenceName = JNIEnv.NewString(preferenceName);
                try
                {
                    global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                    __args[0] = new global::Java.Interop.JniArgumentValue(native_preferenceName);
                    var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setPreferenceName.(Ljava/lang/String;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                    // The result is wrapped inside the try block, so the builder is taken before
                    // the string reference is released.
                    global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder __ret = global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                    return __ret;
                }
                finally
                {
                    // Deletes the temporary string reference on every path, including when the
                    // Java call throws.
                    JNIEnv.DeleteLocalRef(native_preferenceName);
                }
            }

            /// <summary>
            /// Delegate cache for the builder's setSelectorAlpha.
            /// </summary>
            static Delegate cb_setSelectorAlpha_F;
            /// <summary>
            /// Factory for SetSelectorAlpha overrides.
            /// </summary>
            static Delegate GetSetSelectorAlpha_FHandler()
            {
                if (cb_setSelectorAlpha_F == null)
                    cb_setSelectorAlpha_F = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, float, IntPtr>(n_SetSelectorAlpha_F));
                return cb_setSelectorAlpha_F;
            }

            /// <summary>
            /// Passes the float alpha through and returns the builder handle.
            /// </summary>
            static IntPtr n_SetSelectorAlpha_F(IntPtr jnienv, IntPtr native__this, float alpha)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetSelectorAlpha(alpha));
            }

            [Register("setSelectorAlpha", "(F)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetSelectorAlpha_FHandler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetSelectorAlpha(float alpha)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                // Sends the selector alpha as a float. It is set separately from the flag alpha
                // above.
                __args[0] = new global::Java.Interop.JniArgumentValue(alpha);
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setSelectorAlpha.(F)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setSelectorDrawable.
            /// </summary>
            static Delegate cb_setSelectorDrawable_Landroid_graphics_drawable_Drawable_;
            /// <summary>
            /// Factory for SetSelectorDrawable overrides on a builder subclass.
            /// </summary>
            static Delegate GetSetSelectorDrawable_Landroid_graphics_drawable_Drawable_Handler()
            {
                if (cb_setSelectorDrawable_Landroid_graphics_drawable_Drawable_ == null)
                    cb_setSelectorDrawable_Landroid_graphics_drawable_Drawable_ = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr, IntPtr>(n_SetSelectorDrawable_Landroid_graphics_drawable_Drawable_));
                return cb_setSelectorDrawable_Landroid_graphics_drawable_Drawable_;
            }

            /// <summary>
            /// Unwraps the selector drawable and returns the chained builder handle.
            /// </summary>
            static IntPtr n_SetSelectorDrawable_Landroid_graphics_drawable_Drawable_(IntPtr jnienv, IntPtr native__this, IntPtr native_selector)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                var selector = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable>(native_selector, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetSelectorDrawable(selector));
            }

            /// <param name="selector">A drawable selector.</param>
            [Register("setSelectorDrawable", "(Landroid/graphics/drawable/Drawable;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetSelectorDrawable_Landroid_graphics_drawable_Drawable_Handler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetSelectorDrawable(global::Android.Graphics.Drawables.Drawable selector)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                // A null selector drawable is sent as a null reference; no default is chosen here.
                __args[0] = new global::Java.Interop.JniArgumentValue((selector == null) ? IntPtr.Zero : selector.Handle);
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setSelectorDrawable.(Landroid/graphics/drawable/Drawable;)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Delegate cache for the builder's setWidth.
            /// </summary>
            static Delegate cb_setWidth_I;
            /// <summary>
            /// Factory for SetWidth overrides.
            /// </summary>
            static Delegate GetSetWidth_IHandler()
            {
                if (cb_setWidth_I == null)
                    cb_setWidth_I = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, int, IntPtr>(n_SetWidth_I));
                return cb_setWidth_I;
            }

            /// <summary>
            /// Passes the int width through and returns the builder handle.
            /// </summary>
            static IntPtr n_SetWidth_I(IntPtr jnienv, IntPtr native__this, int width)
            {
                var __this = global::Java.Lang.Object.GetObject<Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetWidth(width));
            }

            /// <param name="width">A width size for colorpickerView.</param>
            [Register("setWidth", "(I)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", "GetSetWidth_IHandler")]
            public virtual unsafe global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet.Builder SetWidth(int width)
            {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[1];
                __args[0] = new global::Java.Interop.JniArgumentValue(width);
                // Sends the width to Java and returns the builder, so it can be chained with
                // SetHeight before Build.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setWidth.(I)Lcom/telmelor/colorpickerview/ColorPickerView$Builder;", this, __args);
                return global::Java.Lang.Object.GetObject<Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }
        #endregion
    }
}
