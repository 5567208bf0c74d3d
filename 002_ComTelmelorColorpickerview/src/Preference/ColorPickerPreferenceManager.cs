/*
 * Exposes a Java-side color picker preference manager to C# by forwarding each call across JNI to
 * the Java object behind this peer. Every public or protected method turns its C# arguments into
 * JNI values, invokes the Java method named in its `__id` string through the shared `_members`
 * table, and converts the result back. Each static `cb_`/`Get…Handler`/`n_…` trio does the
 * reverse: it lets Java call into a managed subclass's override of the matching virtual method.
 * Instances come from `GetInstance` or from the runtime wrapping an existing Java object, since
 * the only constructor is protected. The setters and `Clear…` methods return a manager, so calls
 * can be chained.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Telmelor.Colorpickerview.Preference {
	/// <summary>
	/// `DoNotGenerateAcw=true` stops the build from emitting a Java class for this type, so the
	/// Java class named here must already exist in the app's Java code. The registered name must
	/// match the class string in `_members` and the class part of every `__id` below.
	/// </summary>
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/preference/ColorPickerPreferenceManager", DoNotGenerateAcw=true)]
	public class ColorPickerPreferenceManager : Java.Lang.Object {

		/// <summary>
		/// Single lookup table, shared by all instances, that resolves and caches the Java class
		/// and its method IDs. Every invocation in this class goes through it, so the class name
		/// string must match the registered Java class exactly, or each call fails at method
		/// lookup.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/preference/ColorPickerPreferenceManager", typeof (ColorPickerPreferenceManager));

		/// <summary>
		/// Raw JNI handle of the Java class, taken from `_members`. The handle is owned by the peer
		/// type, so callers must not delete it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning the shared `_members` lets the `Java.Lang.Object` base and the
		/// `JniPeerMembers` invocation helpers dispatch against this Java class instead of
		/// `java/lang/Object`.
		/// </summary>
		public override Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with `ThresholdType`, tells the base class which Java class and managed type
		/// mark the boundary between this peer and managed subclasses of it.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed type recorded in `_members`; a runtime type other than this one means the
		/// instance is a managed subclass.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Cached delegate for Java-to-managed calls of `clearSavedAllData`; it stays null until
		/// the handler is first requested.
		/// </summary>
		static Delegate cb_clearSavedAllData;
		/// <summary>
		/// Named as the connector in the `Register` attribute on `ClearSavedAllData`, so renaming
		/// it without updating that attribute breaks the hookup for managed subclasses.
		/// </summary>
		static Delegate GetClearSavedAllDataHandler ()
		{
			// Builds the delegate only once and reuses it on later requests.
			// `JNINativeWrapper.CreateDelegate` wraps the target so that managed exceptions are
			// handled at the JNI boundary instead of unwinding into Java frames.
			if (cb_clearSavedAllData == null)
				cb_clearSavedAllData = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr> (n_ClearSavedAllData));
			return cb_clearSavedAllData;
		}

		/// <summary>
		/// Entry point Java calls with its environment and the receiver handle; it forwards to the
		/// virtual C# method, so a managed override runs.
		/// </summary>
		static IntPtr n_ClearSavedAllData (IntPtr jnienv, IntPtr native__this)
		{
			// `DoNotTransfer`: the receiver reference belongs to the JNI caller, so the wrapper
			// must not delete it.
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Converts the returned manager into a new local reference that Java takes over; a
			// null result becomes a null handle.
			return JNIEnv.ToLocalJniHandle (__this.ClearSavedAllData ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='clearSavedAllData' and count(parameter)=0]"
		[Register ("clearSavedAllData", "()Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;", "GetClearSavedAllDataHandler")]
		public virtual unsafe global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager ClearSavedAllData ()
		{
			// Method name plus JNI signature used to look up the Java method; it must match the
			// Java declaration character for character, including the return type.
			const string __id = "clearSavedAllData.()Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;";
			try {
				// Passes null for the argument pointer because the Java method takes no
				// parameters. Through `InvokeVirtual…`, a managed subclass's call reaches the Java
				// implementation instead of looping back through its own override.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// `TransferLocalRef` lets the wrapper take over the returned local reference and
				// free it. If a managed peer already exists for that Java object, that peer is
				// returned instead of a new wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Protected constant also registered for Java access. Being `const`, its text is compiled
		/// into any C# code that reads it, so changing it requires rebuilding those callers.
		/// </summary>
		[Register ("AlphaSlider")]
		protected const string AlphaSlider = (string) "_SLIDER_ALPHA";

		/// <summary>
		/// Protected string constant for the brightness slider; same compile-time copying applies
		/// as for `AlphaSlider`.
		/// </summary>
		[Register ("BrightnessSlider")]
		protected const string BrightnessSlider = (string) "_SLIDER_BRIGHTNESS";

		/// <summary>
		/// Registered under the Java field name `COLOR`, while the C# name is `Color`.
		/// </summary>
		[Register ("COLOR")]
		protected const string Color = (string) "_COLOR";

		/// <summary>
		/// Cached callback delegate for `clearSavedAlphaSliderPosition`, filled lazily by the
		/// handler below.
		/// </summary>
		static Delegate cb_clearSavedAlphaSliderPosition_Ljava_lang_String_;
		/// <summary>
		/// Connector method named in the `Register` attribute of `ClearSavedAlphaSliderPosition`.
		/// </summary>
		static Delegate GetClearSavedAlphaSliderPosition_Ljava_lang_String_Handler ()
		{
			if (cb_clearSavedAlphaSliderPosition_Ljava_lang_String_ == null)
				cb_clearSavedAlphaSliderPosition_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_ClearSavedAlphaSliderPosition_Ljava_lang_String_));
			return cb_clearSavedAlphaSliderPosition_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed entry for a one-string method: receiver and string arrive as handles
		/// owned by the caller.
		/// </summary>
		static IntPtr n_ClearSavedAlphaSliderPosition_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Copies the Java string into a C# string without taking ownership of `native_name`.
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			// The returned manager is handed back as a fresh local reference.
			return JNIEnv.ToLocalJniHandle (__this.ClearSavedAlphaSliderPosition (name));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='clearSavedAlphaSliderPosition' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("clearSavedAlphaSliderPosition", "(Ljava/lang/String;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;", "GetClearSavedAlphaSliderPosition_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager ClearSavedAlphaSliderPosition (string? name)
		{
			// JNI lookup key; the parameter list `(Ljava/lang/String;)` must stay in step with the
			// single argument packed below.
			const string __id = "clearSavedAlphaSliderPosition.(Ljava/lang/String;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;";
			// Creates a Java string as a local reference. It must be released in the `finally`
			// block, or each call leaks a local reference slot until the thread returns to Java.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				// One-slot argument buffer on the stack, matching the single parameter in the
				// signature; no heap allocation is needed per call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				// Invokes the Java method on this instance; a Java exception propagates as a
				// managed exception after the `finally` runs.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Takes over the returned local reference and yields the manager peer, allowing
				// chained calls.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Frees the temporary Java string on success and on failure alike.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for `clearSavedBrightnessSlider`; the Java method name lacks the
		/// `Position` suffix used by the alpha and selector variants.
		/// </summary>
		static Delegate cb_clearSavedBrightnessSlider_Ljava_lang_String_;
		static Delegate GetClearSavedBrightnessSlider_Ljava_lang_String_Handler ()
		{
			if (cb_clearSavedBrightnessSlider_Ljava_lang_String_ == null)
				cb_clearSavedBrightnessSlider_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_ClearSavedBrightnessSlider_Ljava_lang_String_));
			return cb_clearSavedBrightnessSlider_Ljava_lang_String_;
		}

		/// <summary>
		/// Routes Java calls of `clearSavedBrightnessSlider` to the possibly overridden C# method.
		/// </summary>
		static IntPtr n_ClearSavedBrightnessSlider_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.ClearSavedBrightnessSlider (name));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='clearSavedBrightnessSlider' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("clearSavedBrightnessSlider", "(Ljava/lang/String;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;", "GetClearSavedBrightnessSlider_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager ClearSavedBrightnessSlider (string? name)
		{
			// Signature key for `clearSavedBrightnessSlider`. It follows the same one-string,
			// manager-returning pattern as the alpha variant.
			const string __id = "clearSavedBrightnessSlider.(Ljava/lang/String;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;";
			// Temporary Java string, released in the `finally` below.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Returned manager reference is taken over by the wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for `clearSavedColor`, created on first use.
		/// </summary>
		static Delegate cb_clearSavedColor_Ljava_lang_String_;
		static Delegate GetClearSavedColor_Ljava_lang_String_Handler ()
		{
			if (cb_clearSavedColor_Ljava_lang_String_ == null)
				cb_clearSavedColor_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_ClearSavedColor_Ljava_lang_String_));
			return cb_clearSavedColor_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for `clearSavedColor`, forwarding the name to the C# virtual
		/// method.
		/// </summary>
		static IntPtr n_ClearSavedColor_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.ClearSavedColor (name));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='clearSavedColor' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("clearSavedColor", "(Ljava/lang/String;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;", "GetClearSavedColor_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager ClearSavedColor (string? name)
		{
			// Signature key for `clearSavedColor`.
			const string __id = "clearSavedColor.(Ljava/lang/String;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;";
			// The name is converted once and released after the call.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The result is wrapped as a manager so calls can chain.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for `clearSavedSelectorPosition`.
		/// </summary>
		static Delegate cb_clearSavedSelectorPosition_Ljava_lang_String_;
		static Delegate GetClearSavedSelectorPosition_Ljava_lang_String_Handler ()
		{
			if (cb_clearSavedSelectorPosition_Ljava_lang_String_ == null)
				cb_clearSavedSelectorPosition_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_ClearSavedSelectorPosition_Ljava_lang_String_));
			return cb_clearSavedSelectorPosition_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for `clearSavedSelectorPosition`.
		/// </summary>
		static IntPtr n_ClearSavedSelectorPosition_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.ClearSavedSelectorPosition (name));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='clearSavedSelectorPosition' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("clearSavedSelectorPosition", "(Ljava/lang/String;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;", "GetClearSavedSelectorPosition_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager ClearSavedSelectorPosition (string? name)
		{
			// Signature key for `clearSavedSelectorPosition`.
			const string __id = "clearSavedSelectorPosition.(Ljava/lang/String;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;";
			// Local reference to the name string, released after the call.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Wraps the manager that Java returns.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for the protected `getAlphaSliderName`, letting a managed subclass supply
		/// its own key lookup to Java.
		/// </summary>
		static Delegate cb_getAlphaSliderName_Ljava_lang_String_;
		static Delegate GetGetAlphaSliderName_Ljava_lang_String_Handler ()
		{
			if (cb_getAlphaSliderName_Ljava_lang_String_ == null)
				cb_getAlphaSliderName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_GetAlphaSliderName_Ljava_lang_String_));
			return cb_getAlphaSliderName_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed entry whose result is a string, not an object.
		/// </summary>
		static IntPtr n_GetAlphaSliderName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			// Returns a new Java string local reference for the C# result. Java takes ownership,
			// and a null result gives a null handle.
			return JNIEnv.NewString (__this.GetAlphaSliderName (name));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='getAlphaSliderName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getAlphaSliderName", "(Ljava/lang/String;)Ljava/lang/String;", "GetGetAlphaSliderName_Ljava_lang_String_Handler")]
		protected virtual unsafe string? GetAlphaSliderName (string? name)
		{
			// Signature key mapping one string to one string.
			const string __id = "getAlphaSliderName.(Ljava/lang/String;)Ljava/lang/String;";
			// Input name as a temporary local reference.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				// The result comes back as an object handle because Java strings are objects at
				// the JNI level.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Copies the Java string into C# and releases its local reference; a null Java
				// result yields null.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Releases the input string even when the Java call throws.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for `getAlphaSliderPosition`, whose JNI shape takes a string and an `int`
		/// and returns an `int`.
		/// </summary>
		static Delegate cb_getAlphaSliderPosition_Ljava_lang_String_I;
		static Delegate GetGetAlphaSliderPosition_Ljava_lang_String_IHandler ()
		{
			if (cb_getAlphaSliderPosition_Ljava_lang_String_I == null)
				cb_getAlphaSliderPosition_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, int, int> (n_GetAlphaSliderPosition_Ljava_lang_String_I));
			return cb_getAlphaSliderPosition_Ljava_lang_String_I;
		}

		/// <summary>
		/// Primitive arguments and results cross JNI by value, so only the name needs converting.
		/// </summary>
		static int n_GetAlphaSliderPosition_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_name, int defaultPosition)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			// The `int` result goes straight back to Java, with no reference to manage.
			return __this.GetAlphaSliderPosition (name, defaultPosition);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='getAlphaSliderPosition' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("getAlphaSliderPosition", "(Ljava/lang/String;I)I", "GetGetAlphaSliderPosition_Ljava_lang_String_IHandler")]
		public virtual unsafe int GetAlphaSliderPosition (string? name, int defaultPosition)
		{
			// The trailing `I)I` in the key describes the `int` parameter and the `int` return.
			const string __id = "getAlphaSliderPosition.(Ljava/lang/String;I)I";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				// Two slots: name handle first, then the default, in signature order.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				// The default value travels as a plain 32-bit value, so for example 128 reaches
				// Java as 128.
				__args [1] = new JniArgumentValue (defaultPosition);
				// `InvokeVirtualInt32Method` returns the Java `int` directly, so no result handle
				// needs to be released.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
				return __rm;
			} finally {
				// Only the name string needs releasing, since the `int` arguments own no JNI
				// resources.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for the protected `getBrightnessSliderName`.
		/// </summary>
		static Delegate cb_getBrightnessSliderName_Ljava_lang_String_;
		static Delegate GetGetBrightnessSliderName_Ljava_lang_String_Handler ()
		{
			if (cb_getBrightnessSliderName_Ljava_lang_String_ == null)
				cb_getBrightnessSliderName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_GetBrightnessSliderName_Ljava_lang_String_));
			return cb_getBrightnessSliderName_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path; the string result is re-created as a Java string.
		/// </summary>
		static IntPtr n_GetBrightnessSliderName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.GetBrightnessSliderName (name));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='getBrightnessSliderName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getBrightnessSliderName", "(Ljava/lang/String;)Ljava/lang/String;", "GetGetBrightnessSliderName_Ljava_lang_String_Handler")]
		protected virtual unsafe string? GetBrightnessSliderName (string? name)
		{
			// Signature key for `getBrightnessSliderName`.
			const string __id = "getBrightnessSliderName.(Ljava/lang/String;)Ljava/lang/String;";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Converts and releases the returned Java string.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for `getBrightnessSliderPosition`.
		/// </summary>
		static Delegate cb_getBrightnessSliderPosition_Ljava_lang_String_I;
		static Delegate GetGetBrightnessSliderPosition_Ljava_lang_String_IHandler ()
		{
			if (cb_getBrightnessSliderPosition_Ljava_lang_String_I == null)
				cb_getBrightnessSliderPosition_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, int, int> (n_GetBrightnessSliderPosition_Ljava_lang_String_I));
			return cb_getBrightnessSliderPosition_Ljava_lang_String_I;
		}

		/// <summary>
		/// Passes `defaultPosition` through unchanged to the C# virtual method.
		/// </summary>
		static int n_GetBrightnessSliderPosition_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_name, int defaultPosition)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return __this.GetBrightnessSliderPosition (name, defaultPosition);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='getBrightnessSliderPosition' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("getBrightnessSliderPosition", "(Ljava/lang/String;I)I", "GetGetBrightnessSliderPosition_Ljava_lang_String_IHandler")]
		public virtual unsafe int GetBrightnessSliderPosition (string? name, int defaultPosition)
		{
			// Signature key for `getBrightnessSliderPosition`.
			const string __id = "getBrightnessSliderPosition.(Ljava/lang/String;I)I";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				// Argument order must match `(Ljava/lang/String;I)`: name, then default.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				__args [1] = new JniArgumentValue (defaultPosition);
				// Reads the `int` result directly from the Java call.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for `getColor`.
		/// </summary>
		static Delegate cb_getColor_Ljava_lang_String_I;
		static Delegate GetGetColor_Ljava_lang_String_IHandler ()
		{
			if (cb_getColor_Ljava_lang_String_I == null)
				cb_getColor_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, int, int> (n_GetColor_Ljava_lang_String_I));
			return cb_getColor_Ljava_lang_String_I;
		}

		/// <summary>
		/// Java-to-managed path for `getColor`; the color crosses JNI as a raw `int`, so Java and
		/// C# see the same bits, including negative values.
		/// </summary>
		static int n_GetColor_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_name, int defaultColor)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return __this.GetColor (name, defaultColor);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='getColor' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("getColor", "(Ljava/lang/String;I)I", "GetGetColor_Ljava_lang_String_IHandler")]
		public virtual unsafe int GetColor (string? name, int defaultColor)
		{
			// Signature key for `getColor`.
			const string __id = "getColor.(Ljava/lang/String;I)I";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				// The fallback color is sent unchanged as a 32-bit `int`.
				__args [1] = new JniArgumentValue (defaultColor);
				// Returns whatever `int` Java produces; no conversion to a color type is done
				// here.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for the protected `getColorName`.
		/// </summary>
		static Delegate cb_getColorName_Ljava_lang_String_;
		static Delegate GetGetColorName_Ljava_lang_String_Handler ()
		{
			if (cb_getColorName_Ljava_lang_String_ == null)
				cb_getColorName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_GetColorName_Ljava_lang_String_));
			return cb_getColorName_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path returning a new Java string.
		/// </summary>
		static IntPtr n_GetColorName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.GetColorName (name));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='getColorName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getColorName", "(Ljava/lang/String;)Ljava/lang/String;", "GetGetColorName_Ljava_lang_String_Handler")]
		protected virtual unsafe string? GetColorName (string? name)
		{
			// Signature key for `getColorName`.
			const string __id = "getColorName.(Ljava/lang/String;)Ljava/lang/String;";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Converts the Java string result and releases its reference.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='getInstance' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("getInstance", "(Landroid/content/Context;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;", "")]
		public static unsafe global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager GetInstance (global::Android.Content.Context context)
		{
			// Static lookup key. Because the `Register` connector is empty, no handler exists and
			// Java cannot route this call to managed code.
			const string __id = "getInstance.(Landroid/content/Context;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;";
			try {
				// The argument buffer holds only the context handle, which is borrowed from its
				// existing peer, so nothing needs releasing afterwards.
				var __args = stackalloc JniArgumentValue [1];
				// A null context is sent as a null Java reference; otherwise the context's
				// existing handle is borrowed.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Static call on the Java class itself, with no receiver instance.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// Wraps the returned manager. Repeated calls that return the same Java object
				// yield the same managed peer.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for `getSelectorPosition`, which takes and returns an
		/// `android.graphics.Point`.
		/// </summary>
		static Delegate cb_getSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_;
		static Delegate GetGetSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_Handler ()
		{
			if (cb_getSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_ == null)
				cb_getSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr> (n_GetSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_));
			return cb_getSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_;
		}

		/// <summary>
		/// Java-to-managed entry whose second argument is an object handle, not a primitive.
		/// </summary>
		static IntPtr n_GetSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name, IntPtr native_defaultPoint)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			// Wraps the incoming `Point` without taking ownership, since the caller still holds
			// that reference.
			var defaultPoint = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_defaultPoint, JniHandleOwnership.DoNotTransfer);
			// The returned `Point` becomes a new local reference for Java; null stays null.
			return JNIEnv.ToLocalJniHandle (__this.GetSelectorPosition (name, defaultPoint));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='getSelectorPosition' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='android.graphics.Point']]"
		[Register ("getSelectorPosition", "(Ljava/lang/String;Landroid/graphics/Point;)Landroid/graphics/Point;", "GetGetSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_Handler")]
		public virtual unsafe global::Android.Graphics.Point? GetSelectorPosition (string? name, global::Android.Graphics.Point? defaultPoint)
		{
			// Signature key: a string and a `Point` in, a `Point` out.
			const string __id = "getSelectorPosition.(Ljava/lang/String;Landroid/graphics/Point;)Landroid/graphics/Point;";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				// A null `defaultPoint` is sent as a null reference. A non-null one lends its
				// existing handle, which is why it is not released in the `finally`.
				__args [1] = new JniArgumentValue ((defaultPoint == null) ? IntPtr.Zero : ((global::Java.Lang.Object) defaultPoint).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Wraps the Java `Point` result, which may be null, as declared by the nullable
				// return type.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Only the temporary name string is released here.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for the protected `getSelectorXName`.
		/// </summary>
		static Delegate cb_getSelectorXName_Ljava_lang_String_;
		static Delegate GetGetSelectorXName_Ljava_lang_String_Handler ()
		{
			if (cb_getSelectorXName_Ljava_lang_String_ == null)
				cb_getSelectorXName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_GetSelectorXName_Ljava_lang_String_));
			return cb_getSelectorXName_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for `getSelectorXName`.
		/// </summary>
		static IntPtr n_GetSelectorXName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.GetSelectorXName (name));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='getSelectorXName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getSelectorXName", "(Ljava/lang/String;)Ljava/lang/String;", "GetGetSelectorXName_Ljava_lang_String_Handler")]
		protected virtual unsafe string? GetSelectorXName (string? name)
		{
			// Signature key for `getSelectorXName`.
			const string __id = "getSelectorXName.(Ljava/lang/String;)Ljava/lang/String;";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Converts the returned Java string and frees its reference.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for the protected `getSelectorYName`, the Y counterpart of the X name
		/// lookup.
		/// </summary>
		static Delegate cb_getSelectorYName_Ljava_lang_String_;
		static Delegate GetGetSelectorYName_Ljava_lang_String_Handler ()
		{
			if (cb_getSelectorYName_Ljava_lang_String_ == null)
				cb_getSelectorYName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr> (n_GetSelectorYName_Ljava_lang_String_));
			return cb_getSelectorYName_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for `getSelectorYName`.
		/// </summary>
		static IntPtr n_GetSelectorYName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.GetSelectorYName (name));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='getSelectorYName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getSelectorYName", "(Ljava/lang/String;)Ljava/lang/String;", "GetGetSelectorYName_Ljava_lang_String_Handler")]
		protected virtual unsafe string? GetSelectorYName (string? name)
		{
			// Signature key for `getSelectorYName`.
			const string __id = "getSelectorYName.(Ljava/lang/String;)Ljava/lang/String;";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Converts the returned Java string and frees its reference.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for `restoreColorPickerData`; it uses an `Action` because the Java method
		/// returns `void`.
		/// </summary>
		static Delegate cb_restoreColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_;
		static Delegate GetRestoreColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_Handler ()
		{
			if (cb_restoreColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_ == null)
				cb_restoreColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_RestoreColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_));
			return cb_restoreColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_;
		}

		/// <summary>
		/// Java-to-managed entry with no return value.
		/// </summary>
		static void n_RestoreColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_colorPickerView)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Java `ColorPickerView` argument is wrapped as `ColorPickerViewDotNet`, the
			// managed type this class uses for that Java class.
			var colorPickerView = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet> (native_colorPickerView, JniHandleOwnership.DoNotTransfer);
			// Nothing is returned to Java; any managed exception is handled by the wrapper created
			// in the handler.
			__this.RestoreColorPickerData (colorPickerView);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='restoreColorPickerData' and count(parameter)=1 and parameter[1][@type='com.telmelor.colorpickerview.ColorPickerView']]"
		[Register ("restoreColorPickerData", "(Lcom/telmelor/colorpickerview/ColorPickerView;)V", "GetRestoreColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_Handler")]
		public virtual unsafe void RestoreColorPickerData (global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet colorPickerView)
		{
			// The parameter type in the key is `com/telmelor/colorpickerview/ColorPickerView`,
			// even though the C# parameter is `ColorPickerViewDotNet`.
			const string __id = "restoreColorPickerData.(Lcom/telmelor/colorpickerview/ColorPickerView;)V";
			// No `try`/`finally` is needed because no temporary references are created, only the
			// view's existing handle is borrowed.
			var __args = stackalloc JniArgumentValue [1];
			// A null view is passed to Java as a null reference.
			__args [0] = new JniArgumentValue ((colorPickerView == null) ? IntPtr.Zero : ((global::Java.Lang.Object) colorPickerView).Handle);
			// Void invocation; only exceptions come back from Java.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Callback cache for `saveColorPickerData`, the counterpart of `restoreColorPickerData`.
		/// </summary>
		static Delegate cb_saveColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_;
		static Delegate GetSaveColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_Handler ()
		{
			if (cb_saveColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_ == null)
				cb_saveColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_SaveColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_));
			return cb_saveColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_;
		}

		/// <summary>
		/// Java-to-managed entry forwarding the wrapped view to the C# virtual method.
		/// </summary>
		static void n_SaveColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_colorPickerView)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the incoming view without taking over the caller's reference.
			var colorPickerView = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet> (native_colorPickerView, JniHandleOwnership.DoNotTransfer);
			__this.SaveColorPickerData (colorPickerView);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='saveColorPickerData' and count(parameter)=1 and parameter[1][@type='com.telmelor.colorpickerview.ColorPickerView']]"
		[Register ("saveColorPickerData", "(Lcom/telmelor/colorpickerview/ColorPickerView;)V", "GetSaveColorPickerData_Lcom_telmelor_colorpickerview_ColorPickerView_Handler")]
		public virtual unsafe void SaveColorPickerData (global::Com.Telmelor.Colorpickerview.ColorPickerViewDotNet colorPickerView)
		{
			// Signature key for `saveColorPickerData`; it has the same JNI shape as the restore
			// method.
			const string __id = "saveColorPickerData.(Lcom/telmelor/colorpickerview/ColorPickerView;)V";
			var __args = stackalloc JniArgumentValue [1];
			// Borrows the view's handle, or sends a null reference when the view is null.
			__args [0] = new JniArgumentValue ((colorPickerView == null) ? IntPtr.Zero : ((global::Java.Lang.Object) colorPickerView).Handle);
			// Void call into Java on this manager instance.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Callback cache for `setAlphaSliderPosition`, which takes a name and an `int` and returns
		/// a manager.
		/// </summary>
		static Delegate cb_setAlphaSliderPosition_Ljava_lang_String_I;
		static Delegate GetSetAlphaSliderPosition_Ljava_lang_String_IHandler ()
		{
			if (cb_setAlphaSliderPosition_Ljava_lang_String_I == null)
				cb_setAlphaSliderPosition_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, int, IntPtr> (n_SetAlphaSliderPosition_Ljava_lang_String_I));
			return cb_setAlphaSliderPosition_Ljava_lang_String_I;
		}

		/// <summary>
		/// Java-to-managed path; `position` arrives as a plain `int`.
		/// </summary>
		static IntPtr n_SetAlphaSliderPosition_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_name, int position)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			// The returned manager goes back to Java as a fresh local reference.
			return JNIEnv.ToLocalJniHandle (__this.SetAlphaSliderPosition (name, position));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='setAlphaSliderPosition' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("setAlphaSliderPosition", "(Ljava/lang/String;I)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;", "GetSetAlphaSliderPosition_Ljava_lang_String_IHandler")]
		public virtual unsafe global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager SetAlphaSliderPosition (string? name, int position)
		{
			// The key ends in the manager type, which is what allows chained calls.
			const string __id = "setAlphaSliderPosition.(Ljava/lang/String;I)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				// Position sent as a 32-bit `int`; this code does no range checking.
				__args [1] = new JniArgumentValue (position);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Wraps the returned manager for chaining, for example `SetAlphaSliderPosition(n,
				// 10).SetColor(n, c)`.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Releases the temporary name string.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for `setBrightnessSliderPosition`.
		/// </summary>
		static Delegate cb_setBrightnessSliderPosition_Ljava_lang_String_I;
		static Delegate GetSetBrightnessSliderPosition_Ljava_lang_String_IHandler ()
		{
			if (cb_setBrightnessSliderPosition_Ljava_lang_String_I == null)
				cb_setBrightnessSliderPosition_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, int, IntPtr> (n_SetBrightnessSliderPosition_Ljava_lang_String_I));
			return cb_setBrightnessSliderPosition_Ljava_lang_String_I;
		}

		/// <summary>
		/// Java-to-managed path for the brightness setter.
		/// </summary>
		static IntPtr n_SetBrightnessSliderPosition_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_name, int position)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.SetBrightnessSliderPosition (name, position));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='setBrightnessSliderPosition' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("setBrightnessSliderPosition", "(Ljava/lang/String;I)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;", "GetSetBrightnessSliderPosition_Ljava_lang_String_IHandler")]
		public virtual unsafe global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager SetBrightnessSliderPosition (string? name, int position)
		{
			// Signature key for `setBrightnessSliderPosition`.
			const string __id = "setBrightnessSliderPosition.(Ljava/lang/String;I)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				// Position passed as a plain `int`.
				__args [1] = new JniArgumentValue (position);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Returned manager wrapped for chaining.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for `setColor`.
		/// </summary>
		static Delegate cb_setColor_Ljava_lang_String_I;
		static Delegate GetSetColor_Ljava_lang_String_IHandler ()
		{
			if (cb_setColor_Ljava_lang_String_I == null)
				cb_setColor_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, int, IntPtr> (n_SetColor_Ljava_lang_String_I));
			return cb_setColor_Ljava_lang_String_I;
		}

		/// <summary>
		/// Java-to-managed path; the color is passed through as a raw `int`.
		/// </summary>
		static IntPtr n_SetColor_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_name, int color)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.SetColor (name, color));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='setColor' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("setColor", "(Ljava/lang/String;I)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;", "GetSetColor_Ljava_lang_String_IHandler")]
		public virtual unsafe global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager SetColor (string? name, int color)
		{
			// Signature key for `setColor`.
			const string __id = "setColor.(Ljava/lang/String;I)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				// The color's 32 bits are passed unchanged, so alpha stored in the high byte
				// survives the crossing.
				__args [1] = new JniArgumentValue (color);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Returned manager wrapped for chaining.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Callback cache for `setSelectorPosition`, which takes a `Point`.
		/// </summary>
		static Delegate cb_setSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_;
		static Delegate GetSetSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_Handler ()
		{
			if (cb_setSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_ == null)
				cb_setSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr> (n_SetSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_));
			return cb_setSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_;
		}

		/// <summary>
		/// Java-to-managed entry with a string and a `Point` handle.
		/// </summary>
		static IntPtr n_SetSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name, IntPtr native_position)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			// The `Point` is wrapped without taking over Java's reference.
			var position = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_position, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.SetSelectorPosition (name, position));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.preference']/class[@name='ColorPickerPreferenceManager']/method[@name='setSelectorPosition' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='android.graphics.Point']]"
		[Register ("setSelectorPosition", "(Ljava/lang/String;Landroid/graphics/Point;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;", "GetSetSelectorPosition_Ljava_lang_String_Landroid_graphics_Point_Handler")]
		public virtual unsafe global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager SetSelectorPosition (string? name, global::Android.Graphics.Point? position)
		{
			// Signature key for `setSelectorPosition`.
			const string __id = "setSelectorPosition.(Ljava/lang/String;Landroid/graphics/Point;)Lcom/telmelor/colorpickerview/preference/ColorPickerPreferenceManager;";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				// A null position is sent as a null reference; otherwise its existing handle is
				// borrowed and not released here.
				__args [1] = new JniArgumentValue ((position == null) ? IntPtr.Zero : ((global::Java.Lang.Object) position).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Returned manager wrapped for chaining.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Preference.ColorPickerPreferenceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Protected constant registered as `SelectorX`; like the others, its text is compiled into
		/// C# readers.
		/// </summary>
		[Register ("SelectorX")]
		protected const string SelectorX = (string) "_SELECTOR_X";

		/// <summary>
		/// Y counterpart of `SelectorX`.
		/// </summary>
		[Register ("SelectorY")]
		protected const string SelectorY = (string) "_SELECTOR_Y";

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists, for example when
		/// `GetObject` sees a manager handle. `transfer` says whether this peer takes over that
		/// reference.
		/// </summary>
		protected ColorPickerPreferenceManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
