/*
 * Exposes a Java drawable class and its nested Builder class to managed code, with every member
 * forwarding its work across JNI. Each of the two types keeps one static peer-members table keyed
 * by its JNI class name. Constructors use that table to create the Java object and bind the
 * wrapper to it. Methods and properties use it to call the Java method named by a "name.signature"
 * id. Calls also run the other way: each overridable member has a static callback that finds the
 * managed wrapper of a Java object and invokes the managed virtual member, so managed overrides
 * are reached from Java. A Builder is set up through chained setters, each returning a Builder
 * wrapper, and Build returns the drawable wrapper or null.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmelor.Colorpickerview.Sliders
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']"
	[global::Android.Runtime.Register ("com/telmelor/colorpickerview/sliders/AlphaTileDrawable", DoNotGenerateAcw=true)]
	public class AlphaTileDrawable : global::Android.Graphics.Drawables.Drawable {
		/// <summary>
		/// Built once for this type from the JNI class name and the managed type. Every
		/// constructor, method and property of the drawable goes through it, so each call below
		/// passes only an id string and its arguments.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/sliders/AlphaTileDrawable", typeof (AlphaTileDrawable));

		/// <summary>
		/// Hides the inherited class_ref, so code reading it through this type gets the Java class
		/// reference for this drawable rather than for the base Drawable.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the base object this type's table instead of the base Drawable's, so base-class
		/// machinery resolves members against this Java class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Like ThresholdType below, reads from the shared table, giving the base object this
		/// binding's Java class handle and managed type.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when an existing Java object needs a wrapper, as in the GetObject calls of the
		/// callbacks below. It creates no Java object; transfer says whether the wrapper takes over
		/// the passed reference.
		/// </summary>
		protected AlphaTileDrawable (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/constructor[@name='AlphaTileDrawable' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe AlphaTileDrawable () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is non-zero here only when a peer was bound before this body ran; the
			// constructor then returns without creating a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			// StartCreateInstance allocates the Java object for GetType(), so a managed subclass
			// gets its own Java type rather than this one. SetHandle binds it with
			// TransferLocalRef, handing the local reference to the wrapper. This must happen
			// before FinishCreateInstance runs the Java constructor, so any callback made during
			// construction finds this wrapper.
			SetHandle (
					_members.InstanceMethods.StartCreateInstance ("()V", GetType (), null).Handle,
					JniHandleOwnership.TransferLocalRef);

			// Runs the no-argument Java constructor on the object just bound; the id string must
			// match the one passed to StartCreateInstance.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/constructor[@name='AlphaTileDrawable' and count(parameter)=1 and parameter[1][@type='com.telmelor.colorpickerview.sliders.AlphaTileDrawable.Builder']]"
		[Register (".ctor", "(Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder;)V", "")]
		public AlphaTileDrawable (global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder builder) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the no-argument constructor: an already-bound peer means no new
			// Java object is made.
			if (Handle != IntPtr.Zero)
				return;

			unsafe {
				// One argument slot on the stack. A null builder is sent as a Java null reference
				// (IntPtr.Zero), and any other builder is sent as its handle.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (builder == null ? IntPtr.Zero : ((global::Java.Lang.Object) builder).Handle);
				SetHandle (
						_members.InstanceMethods.StartCreateInstance ("(Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder;)V", GetType (), __args).Handle,
						JniHandleOwnership.TransferLocalRef);
				// Passing the same signature and argument block as StartCreateInstance selects the
				// Java constructor that takes a Builder.
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder;)V", this, __args);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Cached delegate for the getOpacity callback. It stays null until GetGetOpacityHandler
		/// first builds it and is reused after that.
		/// </summary>
		static Delegate cb_getOpacity;
#pragma warning restore 0169

		/// <summary>
		/// Entry point when Java calls getOpacity on a managed peer. It looks up the wrapper for
		/// native__this without taking ownership of that reference, then reads the virtual Opacity
		/// property, so a managed override supplies the value Java receives.
		/// </summary>
		static int n_GetOpacity (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Opacity;
		}

#pragma warning disable 0169
		static Delegate cb_draw_Landroid_graphics_Canvas_;
#pragma warning restore 0169

		/// <summary>
		/// Resolves both the drawable and the canvas wrapper without taking ownership of the
		/// caller's references. A null Java canvas comes through as null and is passed on as is;
		/// the null-forgiving operator changes only the compiler's view.
		/// </summary>
		static void n_Draw_Landroid_graphics_Canvas_ (IntPtr jnienv, IntPtr native__this, IntPtr native_canvas)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Canvas? canvas = global::Java.Lang.Object.GetObject<global::Android.Graphics.Canvas> (native_canvas, JniHandleOwnership.DoNotTransfer);
			__this.Draw (canvas!);
		}

#pragma warning disable 0169
		static Delegate cb_setAlpha_I;
#pragma warning restore 0169

		/// <summary>
		/// The alpha int arrives by value, so only the drawable wrapper needs resolving before the
		/// virtual SetAlpha runs.
		/// </summary>
		static void n_SetAlpha_I (IntPtr jnienv, IntPtr native__this, int alpha)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetAlpha (alpha);
		}

#pragma warning disable 0169
		static Delegate cb_setColorFilter_Landroid_graphics_ColorFilter_;
#pragma warning restore 0169

		/// <summary>
		/// Same pattern as the draw callback. The filter reference stays owned by the Java caller,
		/// and a null filter is forwarded as null.
		/// </summary>
		static void n_SetColorFilter_Landroid_graphics_ColorFilter_ (IntPtr jnienv, IntPtr native__this, IntPtr native_colorFilter)
		{
			global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.ColorFilter? colorFilter = global::Java.Lang.Object.GetObject<global::Android.Graphics.ColorFilter> (native_colorFilter, JniHandleOwnership.DoNotTransfer);
			__this.SetColorFilter (colorFilter!);
		}

		/// <summary>
		/// Named as the third argument of the Register attribute on Opacity, so the runtime calls
		/// it to get the delegate it registers for getOpacity. The first call wraps n_GetOpacity
		/// with JNINativeWrapper.CreateDelegate and caches it; later calls return the cached
		/// delegate.
		/// </summary>
		static Delegate? GetGetOpacityHandler ()
		{
			if (cb_getOpacity == null)
				cb_getOpacity = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetOpacity);
			return cb_getOpacity;
		}

		/// <summary>
		/// Same lazy pattern for draw. The Action type (environment, object and canvas pointers, no
		/// result) must match n_Draw's parameter list.
		/// </summary>
		static Delegate? GetDraw_Landroid_graphics_Canvas_Handler ()
		{
			if (cb_draw_Landroid_graphics_Canvas_ == null)
				cb_draw_Landroid_graphics_Canvas_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Draw_Landroid_graphics_Canvas_);
			return cb_draw_Landroid_graphics_Canvas_;
		}

		/// <summary>
		/// Lazily builds the setAlpha delegate. Its last parameter is an int, matching the (I)V
		/// signature.
		/// </summary>
		static Delegate? GetSetAlpha_IHandler ()
		{
			if (cb_setAlpha_I == null)
				cb_setAlpha_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetAlpha_I);
			return cb_setAlpha_I;
		}

		/// <summary>
		/// Lazily builds the setColorFilter delegate. The filter is passed as a pointer, just as
		/// the canvas is for draw.
		/// </summary>
		static Delegate? GetSetColorFilter_Landroid_graphics_ColorFilter_Handler ()
		{
			if (cb_setColorFilter_Landroid_graphics_ColorFilter_ == null)
				cb_setColorFilter_Landroid_graphics_ColorFilter_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetColorFilter_Landroid_graphics_ColorFilter_);
			return cb_setColorFilter_Landroid_graphics_ColorFilter_;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/method[@name='draw' and count(parameter)=1 and parameter[1][@type='android.graphics.Canvas']]"
		[Register ("draw", "(Landroid/graphics/Canvas;)V", "GetDraw_Landroid_graphics_Canvas_Handler")]
		public override unsafe void Draw (global::Android.Graphics.Canvas? canvas)
		{
			// The key is the Java method name, a dot, then its JNI signature; the table uses it to
			// find and cache the method id.
			const string __id = "draw.(Landroid/graphics/Canvas;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null canvas becomes IntPtr.Zero, which Java sees as null.
			__args [0] = new JniArgumentValue (canvas == null ? IntPtr.Zero : ((global::Java.Lang.Object) canvas).Handle);
			// Calls the Java draw on this object's peer through the shared table.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/method[@name='setAlpha' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setAlpha", "(I)V", "GetSetAlpha_IHandler")]
		public override unsafe void SetAlpha (int alpha)
		{
			const string __id = "setAlpha.(I)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// The alpha value is passed through unchanged, with no range check on this side.
			__args [0] = new JniArgumentValue (alpha);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/method[@name='setColorFilter' and count(parameter)=1 and parameter[1][@type='android.graphics.ColorFilter']]"
		[Register ("setColorFilter", "(Landroid/graphics/ColorFilter;)V", "GetSetColorFilter_Landroid_graphics_ColorFilter_Handler")]
		public override unsafe void SetColorFilter (global::Android.Graphics.ColorFilter? colorFilter)
		{
			// Forwards a null filter as a Java null, which the Java method receives as is.
			const string __id = "setColorFilter.(Landroid/graphics/ColorFilter;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (colorFilter == null ? IntPtr.Zero : ((global::Java.Lang.Object) colorFilter).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/method[@name='getOpacity' and count(parameter)=0]"
		public override unsafe int Opacity {
			// The Register attribute sits on the getter because getOpacity is a Java method, while
			// Opacity is a managed property.
			[Register ("getOpacity", "()I", "GetGetOpacityHandler")]
			get {
				const string __id = "getOpacity.()I";
				// The method takes no arguments, so null stands in for the argument block.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// Wraps the nested Java Builder class ($Builder in the JNI name). It follows the same peer
		/// pattern as the drawable, with its own table, constructor and callbacks.
		/// </summary>
		[global::Android.Runtime.Register ("com/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder", DoNotGenerateAcw=true)]
		public class Builder : global::Java.Lang.Object {
			/// <summary>
			/// Inside Builder this field takes precedence over the drawable's _members, so every
			/// call in this class targets the nested Java class.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder", typeof (Builder));

			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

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
			/// Wraps an existing Java builder, for example the objects the setters and callbacks
			/// below resolve.
			/// </summary>
			protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/class[@name='AlphaTileDrawable.Builder']/constructor[@name='AlphaTileDrawable.Builder' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public unsafe Builder () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Skips creation when a peer was already bound before this body ran.
				if (Handle != IntPtr.Zero)
					return;

				// Creates the Java builder for the runtime type and binds it before
				// FinishCreateInstance runs the Java constructor.
				SetHandle (
						_members.InstanceMethods.StartCreateInstance ("()V", GetType (), null).Handle,
						JniHandleOwnership.TransferLocalRef);

				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			}

#pragma warning disable 0169
			/// <summary>
			/// Cached delegate for getTileEvenColor; it stays null until GetGetTileEvenColorHandler
			/// first runs.
			/// </summary>
			static Delegate cb_getTileEvenColor;
#pragma warning restore 0169

			/// <summary>
			/// Java-to-managed entry for getTileEvenColor. It resolves the builder wrapper and
			/// returns the virtual TileEvenColor, so a managed override is used.
			/// </summary>
			static int n_GetTileEvenColor (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.TileEvenColor;
			}

#pragma warning disable 0169
			static Delegate cb_getTileOddColor;
#pragma warning restore 0169

			/// <summary>
			/// Same as the even-color callback, but reads TileOddColor.
			/// </summary>
			static int n_GetTileOddColor (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.TileOddColor;
			}

#pragma warning disable 0169
			static Delegate cb_getTileSize;
#pragma warning restore 0169

			/// <summary>
			/// Same pattern for getTileSize, returning the int from the virtual TileSize.
			/// </summary>
			static int n_GetTileSize (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.TileSize;
			}

#pragma warning disable 0169
			static Delegate cb_build;
#pragma warning restore 0169

			/// <summary>
			/// Java expects an object reference back. ToLocalJniHandle turns the managed drawable
			/// returned by Build into a JNI local reference that the Java caller receives.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}

#pragma warning disable 0169
			static Delegate cb_setTileEvenColor_I;
#pragma warning restore 0169

			/// <summary>
			/// Returns the Builder from SetTileEvenColor as a local reference, so chained calls
			/// made on the Java side keep working when a managed override runs.
			/// </summary>
			static IntPtr n_SetTileEvenColor_I (IntPtr jnienv, IntPtr native__this, int color)
			{
				global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.SetTileEvenColor (color));
			}

#pragma warning disable 0169
			static Delegate cb_setTileOddColor_I;
#pragma warning restore 0169

			/// <summary>
			/// Same conversion for SetTileOddColor's Builder result.
			/// </summary>
			static IntPtr n_SetTileOddColor_I (IntPtr jnienv, IntPtr native__this, int color)
			{
				global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.SetTileOddColor (color));
			}

#pragma warning disable 0169
			static Delegate cb_setTileSize_I;
#pragma warning restore 0169

			/// <summary>
			/// Same conversion for SetTileSize; tileSize arrives as a plain int.
			/// </summary>
			static IntPtr n_SetTileSize_I (IntPtr jnienv, IntPtr native__this, int tileSize)
			{
				global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.SetTileSize (tileSize));
			}

			static Delegate? GetGetTileEvenColorHandler ()
			{
				if (cb_getTileEvenColor == null)
					cb_getTileEvenColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetTileEvenColor);
				return cb_getTileEvenColor;
			}

			static Delegate? GetGetTileOddColorHandler ()
			{
				if (cb_getTileOddColor == null)
					cb_getTileOddColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetTileOddColor);
				return cb_getTileOddColor;
			}

			static Delegate? GetGetTileSizeHandler ()
			{
				if (cb_getTileSize == null)
					cb_getTileSize = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetTileSize);
				return cb_getTileSize;
			}

			/// <summary>
			/// Lazily creates the build delegate. Its IntPtr result carries the returned drawable
			/// reference.
			/// </summary>
			static Delegate? GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			/// <summary>
			/// The three setter delegates take an int and return an IntPtr, matching the (I)Builder
			/// signatures.
			/// </summary>
			static Delegate? GetSetTileEvenColor_IHandler ()
			{
				if (cb_setTileEvenColor_I == null)
					cb_setTileEvenColor_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_SetTileEvenColor_I);
				return cb_setTileEvenColor_I;
			}

			static Delegate? GetSetTileOddColor_IHandler ()
			{
				if (cb_setTileOddColor_I == null)
					cb_setTileOddColor_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_SetTileOddColor_I);
				return cb_setTileOddColor_I;
			}

			static Delegate? GetSetTileSize_IHandler ()
			{
				if (cb_setTileSize_I == null)
					cb_setTileSize_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_SetTileSize_I);
				return cb_setTileSize_I;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/class[@name='AlphaTileDrawable.Builder']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable;", "GetBuildHandler")]
			public virtual unsafe global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable? Build ()
			{
				const string __id = "build.()Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable;";
				// The Java call returns a local reference.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// GetObject with TransferLocalRef takes ownership of that reference. A null result
				// from Java becomes null, hence the nullable return type.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/class[@name='AlphaTileDrawable.Builder']/method[@name='setTileEvenColor' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setTileEvenColor", "(I)Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder;", "GetSetTileEvenColor_IHandler")]
			public virtual unsafe global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder? SetTileEvenColor (int color)
			{
				// Each setter returns a Builder wrapper for chaining, e.g. new
				// Builder().SetTileSize(n)?.Build(). The ?. is needed because the result is typed
				// nullable.
				const string __id = "setTileEvenColor.(I)Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder;";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (color);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Resolves the returned reference into a Builder wrapper, taking ownership of the
				// local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/class[@name='AlphaTileDrawable.Builder']/method[@name='setTileOddColor' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setTileOddColor", "(I)Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder;", "GetSetTileOddColor_IHandler")]
			public virtual unsafe global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder? SetTileOddColor (int color)
			{
				// Same call shape as SetTileEvenColor, but uses the setTileOddColor id.
				const string __id = "setTileOddColor.(I)Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder;";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (color);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/class[@name='AlphaTileDrawable.Builder']/method[@name='setTileSize' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setTileSize", "(I)Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder;", "GetSetTileSize_IHandler")]
			public virtual unsafe global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder? SetTileSize (int tileSize)
			{
				// The tile size is passed through unchanged; no range is enforced on this side.
				const string __id = "setTileSize.(I)Lcom/telmelor/colorpickerview/sliders/AlphaTileDrawable$Builder;";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (tileSize);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Telmelor.Colorpickerview.Sliders.AlphaTileDrawable.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/class[@name='AlphaTileDrawable.Builder']/method[@name='getTileEvenColor' and count(parameter)=0]"
			public virtual unsafe int TileEvenColor {
				// The Register attribute is on the getter because the Java name is
				// getTileEvenColor.
				[Register ("getTileEvenColor", "()I", "GetGetTileEvenColorHandler")]
				get {
					const string __id = "getTileEvenColor.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/class[@name='AlphaTileDrawable.Builder']/method[@name='getTileOddColor' and count(parameter)=0]"
			public virtual unsafe int TileOddColor {
				[Register ("getTileOddColor", "()I", "GetGetTileOddColorHandler")]
				get {
					// Reads the odd-tile color as an int from the Java builder, with no arguments.
					const string __id = "getTileOddColor.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmelor.colorpickerview.sliders']/class[@name='AlphaTileDrawable']/class[@name='AlphaTileDrawable.Builder']/method[@name='getTileSize' and count(parameter)=0]"
			public virtual unsafe int TileSize {
				[Register ("getTileSize", "()I", "GetGetTileSizeHandler")]
				get {
					// Reads the tile size as an int from the Java builder.
					const string __id = "getTileSize.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
			}
		}
	}
}
