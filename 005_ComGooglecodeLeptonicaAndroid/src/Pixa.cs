/*
 * Exposes the Java class com.googlecode.leptonica.android.Pixa and its nested PixIterator to C#
 * through JNI. Each instance member looks up a JNI method ID once and caches it, packs its
 * arguments into a JValue array on the stack, and then calls either virtually or, when the runtime
 * type is a C# subclass, nonvirtually on the Java class. For calls in the other direction, each
 * overridable member has a static n_ callback and a Get...Handler factory named in its Register
 * attribute, so Java can reach managed overrides. Handles returned by Java are wrapped with
 * TransferLocalRef. Handles that arrive in callbacks are wrapped with DoNotTransfer, because the
 * Java caller still owns them.
 */
using System;


using Android.Runtime;

namespace Com.Googlecode.Leptonica.Android
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']"
	[global::Android.Runtime.Register ("com/googlecode/leptonica/android/Pixa", DoNotGenerateAcw=true)]
	public class Pixa : global::Java.Lang.Object, global::Java.Lang.IIterable {

		/// <summary>
		/// Cache slot for the JNI class reference. It starts at zero, and FindClass fills it
		/// through the ref argument on the first read of class_ref, so later reads reuse the same
		/// handle instead of searching again.
		/// </summary>
		static IntPtr java_class_handle;
		/// <summary>
		/// Class that the cached method IDs and the static CreatePixa calls are resolved against.
		/// It goes through the cache field above, so reading it repeatedly is cheap after the first
		/// time.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/googlecode/leptonica/android/Pixa", ref java_class_handle);
			}
		}
		/// <summary>
		/// Paired with ThresholdType, this lets each member decide how to bind its call. When the
		/// runtime type is not exactly Pixa, calls go nonvirtually to this Java class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Each instance member compares this with GetType(). They differ only for a C# subclass,
		/// and then the nonvirtual branch runs. That branch invokes Pixa's own Java implementation
		/// instead of dispatching through the subclass's Java peer back into the managed override,
		/// which would call back in again.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (Pixa); }
		}

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one. The transfer argument
		/// says whether the wrapper takes over javaReference or only borrows it.
		/// </summary>
		protected Pixa (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Cached ID of the (JII)V constructor. It is used only when exactly Pixa is being
		/// constructed; subclasses go through GetType() instead.
		/// </summary>
		static IntPtr id_ctor_JII;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/constructor[@name='Pixa' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register (".ctor", "(JII)V", "")]
		public unsafe Pixa (long p0, int p1, int p2)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call starts with no handle, so a nonzero Handle here means a Java peer is
			// already attached to this object. The method returns early so that no second Java
			// instance is created.
			if (Handle != IntPtr.Zero)
				return;

			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			// For a C# subclass, creation is keyed by GetType() instead of by the Pixa constructor
			// ID. The Java object made then belongs to the subclass's own registered Java type
			// rather than being a plain Pixa.
			if (GetType () != typeof (Pixa)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(JII)V", __args),
						JniHandleOwnership.TransferLocalRef);
				// Creation is split in two. StartCreateInstance allocates the object, and
				// SetHandle takes over its local reference. FinishCreateInstance then runs the
				// constructor on that object, so the handle is already set on this wrapper while
				// the Java constructor body executes.
				JNIEnv.FinishCreateInstance (Handle, "(JII)V", __args);
				return;
			}

			// Looked up only while the field is zero and kept afterwards. "<init>" is the name JNI
			// uses for constructors.
			if (id_ctor_JII == IntPtr.Zero)
				id_ctor_JII = JNIEnv.GetMethodID (class_ref, "<init>", "(JII)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_JII, __args),
					JniHandleOwnership.TransferLocalRef);
			// Same two-step creation as the subclass path, but with the cached constructor ID on
			// class_ref. No lookup by signature string is needed.
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_JII, __args);
		}

		/// <summary>
		/// Callback delegate for getBoxRects. It is created lazily and held in a static field, so
		/// the same instance is returned on repeated requests and stays reachable while Java may
		/// call it.
		/// </summary>
		static Delegate cb_getBoxRects;
#pragma warning disable 0169
		/// <summary>
		/// Named as the handler in the Register attribute of BoxRects. It supplies the native
		/// callback that binds Java's getBoxRects to n_GetBoxRects for managed subclasses.
		/// </summary>
		static Delegate GetGetBoxRectsHandler ()
		{
			if (cb_getBoxRects == null)
				cb_getBoxRects = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBoxRects);
			return cb_getBoxRects;
		}

		/// <summary>
		/// Runs when Java calls getBoxRects on a managed peer. It finds the wrapper for the
		/// incoming this handle without taking ownership, reads the possibly overridden BoxRects,
		/// and turns the list into a new local reference for the Java caller.
		/// </summary>
		static IntPtr n_GetBoxRects (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<global::Android.Graphics.Rect>.ToLocalJniHandle (__this.BoxRects);
		}
#pragma warning restore 0169

		/// <summary>
		/// Zero until the first read of BoxRects on an exact Pixa. After that lookup, the ID is
		/// reused.
		/// </summary>
		static IntPtr id_getBoxRects;
		/// <summary>
		/// The Java method returns java.util.ArrayList. The handle is wrapped as a JavaList of Rect
		/// that takes over the local reference, so the returned IList is backed by that Java list
		/// rather than being a managed copy.
		/// </summary>
		public virtual unsafe global::System.Collections.Generic.IList<global::Android.Graphics.Rect> BoxRects {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='getBoxRects' and count(parameter)=0]"
			[Register ("getBoxRects", "()Ljava/util/ArrayList;", "GetGetBoxRectsHandler")]
			get {
				if (id_getBoxRects == IntPtr.Zero)
					id_getBoxRects = JNIEnv.GetMethodID (class_ref, "getBoxRects", "()Ljava/util/ArrayList;");
				// In the subclass branch, the method ID is fetched from ThresholdClass on every
				// call rather than taken from the cache. The cache is filled regardless, just
				// above.
				if (ThresholdType != GetType ()) {
					return global::Android.Runtime.JavaList<global::Android.Graphics.Rect>.FromJniHandle (JNIEnv.CallNonvirtualObjectMethod(  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getBoxRects", "()Ljava/util/ArrayList;")), JniHandleOwnership.TransferLocalRef);
				} else {
					return global::Android.Runtime.JavaList<global::Android.Graphics.Rect>.FromJniHandle (JNIEnv.CallObjectMethod (  Handle, id_getBoxRects), JniHandleOwnership.TransferLocalRef);
				}
			}
		}

		static Delegate cb_getHeight;
#pragma warning disable 0169
		static Delegate GetGetHeightHandler ()
		{
			if (cb_getHeight == null)
				cb_getHeight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetHeight);
			return cb_getHeight;
		}

		/// <summary>
		/// Callback for getHeight. It returns the managed Height, so a C# override is the value
		/// Java sees.
		/// </summary>
		static int n_GetHeight (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Height;
		}
#pragma warning restore 0169

		static IntPtr id_getHeight;
		/// <summary>
		/// Reads Java's getHeight. A JNI int maps directly to a C# int, so the value crosses
		/// unchanged.
		/// </summary>
		public virtual unsafe int Height {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='getHeight' and count(parameter)=0]"
			[Register ("getHeight", "()I", "GetGetHeightHandler")]
			get {
				// Lazy lookup by name and the signature ()I. A wrong signature string would fail
				// to find the method when this runs.
				if (id_getHeight == IntPtr.Zero)
					id_getHeight = JNIEnv.GetMethodID (class_ref, "getHeight", "()I");
				if (ThresholdType != GetType ()) {
					return JNIEnv.CallNonvirtualIntMethod (  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getHeight", "()I"));
				} else {
					return JNIEnv.CallIntMethod (  Handle, id_getHeight);
				}
			}
		}

		static Delegate cb_getNativePixa;
#pragma warning disable 0169
		static Delegate GetGetNativePixaHandler ()
		{
			if (cb_getNativePixa == null)
				cb_getNativePixa = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetNativePixa);
			return cb_getNativePixa;
		}

		/// <summary>
		/// Callback for getNativePixa. It returns the managed NativePixa, so an override in a
		/// subclass is what Java code receives.
		/// </summary>
		static long n_GetNativePixa (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.NativePixa;
		}
#pragma warning restore 0169

		static IntPtr id_getNativePixa;
		/// <summary>
		/// JNI J maps to a C# long, so the 64-bit value from getNativePixa is returned as is. It
		/// has the same type as the first argument of the Pixa(long, int, int) constructor.
		/// </summary>
		public virtual unsafe long NativePixa {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='getNativePixa' and count(parameter)=0]"
			[Register ("getNativePixa", "()J", "GetGetNativePixaHandler")]
			get {
				if (id_getNativePixa == IntPtr.Zero)
					id_getNativePixa = JNIEnv.GetMethodID (class_ref, "getNativePixa", "()J");
				if (ThresholdType != GetType ()) {
					return JNIEnv.CallNonvirtualLongMethod (  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getNativePixa", "()J"));
				} else {
					return JNIEnv.CallLongMethod (  Handle, id_getNativePixa);
				}
			}
		}

		static Delegate cb_getRect;
#pragma warning disable 0169
		static Delegate GetGetRectHandler ()
		{
			if (cb_getRect == null)
				cb_getRect = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRect);
			return cb_getRect;
		}

		/// <summary>
		/// Gives the Java caller a new local reference for the object behind the managed Rect
		/// property.
		/// </summary>
		static IntPtr n_GetRect (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Rect);
		}
#pragma warning restore 0169

		static IntPtr id_getRect;
		/// <summary>
		/// Wraps the returned android.graphics.Rect with TransferLocalRef. The wrapper takes over
		/// the local reference from the call instead of leaving it in the current JNI frame.
		/// </summary>
		public virtual unsafe global::Android.Graphics.Rect Rect {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='getRect' and count(parameter)=0]"
			[Register ("getRect", "()Landroid/graphics/Rect;", "GetGetRectHandler")]
			get {
				if (id_getRect == IntPtr.Zero)
					id_getRect = JNIEnv.GetMethodID (class_ref, "getRect", "()Landroid/graphics/Rect;");
				if (ThresholdType != GetType ()) {
					return global::Java.Lang.Object.GetObject<global::Android.Graphics.Rect> (JNIEnv.CallNonvirtualObjectMethod(  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getRect", "()Landroid/graphics/Rect;")), JniHandleOwnership.TransferLocalRef);
				} else {
					return global::Java.Lang.Object.GetObject<global::Android.Graphics.Rect> (JNIEnv.CallObjectMethod (  Handle, id_getRect), JniHandleOwnership.TransferLocalRef);
				}
			}
		}

		static Delegate cb_getWidth;
#pragma warning disable 0169
		static Delegate GetGetWidthHandler ()
		{
			if (cb_getWidth == null)
				cb_getWidth = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetWidth);
			return cb_getWidth;
		}

		/// <summary>
		/// Callback for getWidth. It reports the managed Width to Java, so a subclass override
		/// takes effect.
		/// </summary>
		static int n_GetWidth (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Width;
		}
#pragma warning restore 0169

		static IntPtr id_getWidth;
		/// <summary>
		/// Same shape as Height: an int getter with signature ()I. It uses its own cached ID,
		/// because JNI IDs are per method.
		/// </summary>
		public virtual unsafe int Width {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='getWidth' and count(parameter)=0]"
			[Register ("getWidth", "()I", "GetGetWidthHandler")]
			get {
				if (id_getWidth == IntPtr.Zero)
					id_getWidth = JNIEnv.GetMethodID (class_ref, "getWidth", "()I");
				if (ThresholdType != GetType ()) {
					return JNIEnv.CallNonvirtualIntMethod (  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getWidth", "()I"));
				} else {
					return JNIEnv.CallIntMethod (  Handle, id_getWidth);
				}
			}
		}

		/// <summary>
		/// Callback delegate for the three-argument add. It is kept in a static field once built.
		/// </summary>
		static Delegate cb_add_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_I;
#pragma warning disable 0169
		static Delegate GetAdd_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_IHandler ()
		{
			if (cb_add_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_I == null)
				cb_add_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, int>) n_Add_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_I);
			return cb_add_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_I;
		}

		/// <summary>
		/// Both object arguments are references owned by the Java caller, so they are wrapped with
		/// DoNotTransfer. The int passes through unchanged, and then the possibly overridden Add is
		/// called.
		/// </summary>
		static void n_Add_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, int p2)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Googlecode.Leptonica.Android.Pix p0 = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Com.Googlecode.Leptonica.Android.Box p1 = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Box> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.Add (p0, p1, p2);
		}
#pragma warning restore 0169

		static IntPtr id_add_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='add' and count(parameter)=3]"
		[Register ("add", "(Lcom/googlecode/leptonica/android/Pix;Lcom/googlecode/leptonica/android/Box;I)V", "GetAdd_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_IHandler")]
		public virtual unsafe void Add (global::Com.Googlecode.Leptonica.Android.Pix p0, global::Com.Googlecode.Leptonica.Android.Box p1, int p2)
		{
			if (id_add_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_I == IntPtr.Zero)
				id_add_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_I = JNIEnv.GetMethodID (class_ref, "add", "(Lcom/googlecode/leptonica/android/Pix;Lcom/googlecode/leptonica/android/Box;I)V");
			// The slot order must follow the (Pix, Box, int) signature. Each object slot holds the
			// wrapper's handle, not a copy of the object.
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			if (ThresholdType != GetType ()) {
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "add", "(Lcom/googlecode/leptonica/android/Pix;Lcom/googlecode/leptonica/android/Box;I)V"), __args);
			} else {
				JNIEnv.CallVoidMethod  (Handle, id_add_Lcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_I, __args);
			}
			// The JValue array holds only raw handles. Without these calls, p0 and p1 could be
			// collected while the JNI call is still running, releasing handles that Java is using.
			GC.KeepAlive (p0);
			GC.KeepAlive (p1);
		}

		static Delegate cb_addBox_Lcom_googlecode_leptonica_android_Box_I;
#pragma warning disable 0169
		static Delegate GetAddBox_Lcom_googlecode_leptonica_android_Box_IHandler ()
		{
			if (cb_addBox_Lcom_googlecode_leptonica_android_Box_I == null)
				cb_addBox_Lcom_googlecode_leptonica_android_Box_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_AddBox_Lcom_googlecode_leptonica_android_Box_I);
			return cb_addBox_Lcom_googlecode_leptonica_android_Box_I;
		}

		/// <summary>
		/// Turns the Box handle into its managed wrapper without taking ownership, then calls the
		/// possibly overridden AddBox with the int unchanged.
		/// </summary>
		static void n_AddBox_Lcom_googlecode_leptonica_android_Box_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Googlecode.Leptonica.Android.Box p0 = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Box> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AddBox (p0, p1);
		}
#pragma warning restore 0169

		static IntPtr id_addBox_Lcom_googlecode_leptonica_android_Box_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='addBox' and count(parameter)=2]"
		[Register ("addBox", "(Lcom/googlecode/leptonica/android/Box;I)V", "GetAddBox_Lcom_googlecode_leptonica_android_Box_IHandler")]
		public virtual unsafe void AddBox (global::Com.Googlecode.Leptonica.Android.Box p0, int p1)
		{
			if (id_addBox_Lcom_googlecode_leptonica_android_Box_I == IntPtr.Zero)
				id_addBox_Lcom_googlecode_leptonica_android_Box_I = JNIEnv.GetMethodID (class_ref, "addBox", "(Lcom/googlecode/leptonica/android/Box;I)V");
			// Two slots: the Box handle, then the int, in the order
			// (Lcom/googlecode/leptonica/android/Box;I)V requires.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			if (ThresholdType != GetType ()) {
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "addBox", "(Lcom/googlecode/leptonica/android/Box;I)V"), __args);
			} else {
				JNIEnv.CallVoidMethod  (Handle, id_addBox_Lcom_googlecode_leptonica_android_Box_I, __args);
			}
			// Keeps the Box wrapper reachable until Java has returned, because only its handle was
			// passed.
			GC.KeepAlive (p0);
		}

		static Delegate cb_addPix_Lcom_googlecode_leptonica_android_Pix_I;
#pragma warning disable 0169
		static Delegate GetAddPix_Lcom_googlecode_leptonica_android_Pix_IHandler ()
		{
			if (cb_addPix_Lcom_googlecode_leptonica_android_Pix_I == null)
				cb_addPix_Lcom_googlecode_leptonica_android_Pix_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_AddPix_Lcom_googlecode_leptonica_android_Pix_I);
			return cb_addPix_Lcom_googlecode_leptonica_android_Pix_I;
		}

		/// <summary>
		/// Wraps the incoming Pix reference as borrowed, then hands it with the int to the possibly
		/// overridden AddPix.
		/// </summary>
		static void n_AddPix_Lcom_googlecode_leptonica_android_Pix_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Googlecode.Leptonica.Android.Pix p0 = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AddPix (p0, p1);
		}
#pragma warning restore 0169

		static IntPtr id_addPix_Lcom_googlecode_leptonica_android_Pix_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='addPix' and count(parameter)=2]"
		[Register ("addPix", "(Lcom/googlecode/leptonica/android/Pix;I)V", "GetAddPix_Lcom_googlecode_leptonica_android_Pix_IHandler")]
		public virtual unsafe void AddPix (global::Com.Googlecode.Leptonica.Android.Pix p0, int p1)
		{
			if (id_addPix_Lcom_googlecode_leptonica_android_Pix_I == IntPtr.Zero)
				id_addPix_Lcom_googlecode_leptonica_android_Pix_I = JNIEnv.GetMethodID (class_ref, "addPix", "(Lcom/googlecode/leptonica/android/Pix;I)V");
			// The Pix handle goes first and the int second, matching
			// (Lcom/googlecode/leptonica/android/Pix;I)V.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			if (ThresholdType != GetType ()) {
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "addPix", "(Lcom/googlecode/leptonica/android/Pix;I)V"), __args);
			} else {
				JNIEnv.CallVoidMethod  (Handle, id_addPix_Lcom_googlecode_leptonica_android_Pix_I, __args);
			}
			// Keeps the Pix wrapper reachable until after the call, so its handle stays valid
			// during the Java call.
			GC.KeepAlive (p0);
		}

		static Delegate cb_copy;
#pragma warning disable 0169
		static Delegate GetCopyHandler ()
		{
			if (cb_copy == null)
				cb_copy = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Copy);
			return cb_copy;
		}

		/// <summary>
		/// Callback for copy. The managed Copy result becomes a new local reference handed back to
		/// Java.
		/// </summary>
		static IntPtr n_Copy (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Copy ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Returns a wrapper around the Pixa that Java's copy returns. TransferLocalRef makes the
		/// new wrapper the owner of that local reference.
		/// </summary>
		static IntPtr id_copy;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='copy' and count(parameter)=0]"
		[Register ("copy", "()Lcom/googlecode/leptonica/android/Pixa;", "GetCopyHandler")]
		public virtual unsafe global::Com.Googlecode.Leptonica.Android.Pixa Copy ()
		{
			if (id_copy == IntPtr.Zero)
				id_copy = JNIEnv.GetMethodID (class_ref, "copy", "()Lcom/googlecode/leptonica/android/Pixa;");
			if (ThresholdType != GetType ()) {
				return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (JNIEnv.CallNonvirtualObjectMethod(  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "copy", "()Lcom/googlecode/leptonica/android/Pixa;")), JniHandleOwnership.TransferLocalRef);
			} else {
				return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (JNIEnv.CallObjectMethod (  Handle, id_copy), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Static methods have no callback and no threshold check. The call always goes to Pixa's
		/// own static method on class_ref, and a subclass cannot change it.
		/// </summary>
		static IntPtr id_createPixa_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='createPixa' and count(parameter)=1]"
		[Register ("createPixa", "(I)Lcom/googlecode/leptonica/android/Pixa;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pixa CreatePixa (int p0)
		{
			// Static methods are looked up with GetStaticMethodID, because JNI keeps static and
			// instance method IDs separate.
			if (id_createPixa_I == IntPtr.Zero)
				id_createPixa_I = JNIEnv.GetStaticMethodID (class_ref, "createPixa", "(I)Lcom/googlecode/leptonica/android/Pixa;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (JNIEnv.CallStaticObjectMethod  (class_ref, id_createPixa_I, __args), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Separate cache from the one-argument overload, because JNI method IDs are per signature:
		/// (I) and (III) resolve to different methods.
		/// </summary>
		static IntPtr id_createPixa_III;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='createPixa' and count(parameter)=3]"
		[Register ("createPixa", "(III)Lcom/googlecode/leptonica/android/Pixa;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pixa CreatePixa (int p0, int p1, int p2)
		{
			if (id_createPixa_III == IntPtr.Zero)
				id_createPixa_III = JNIEnv.GetStaticMethodID (class_ref, "createPixa", "(III)Lcom/googlecode/leptonica/android/Pixa;");
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			// The three ints are passed in declaration order. The returned Pixa local reference is
			// owned by the new wrapper.
			return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (JNIEnv.CallStaticObjectMethod  (class_ref, id_createPixa_III, __args), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_getBox_I;
#pragma warning disable 0169
		static Delegate GetGetBox_IHandler ()
		{
			if (cb_getBox_I == null)
				cb_getBox_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetBox_I);
			return cb_getBox_I;
		}

		/// <summary>
		/// Callback for getBox. It passes the index to the possibly overridden GetBox and returns
		/// the Box as a new local reference for Java.
		/// </summary>
		static IntPtr n_GetBox_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetBox (p0));
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for getBox with signature (I)Lcom/googlecode/leptonica/android/Box;.
		/// </summary>
		static IntPtr id_getBox_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='getBox' and count(parameter)=1]"
		[Register ("getBox", "(I)Lcom/googlecode/leptonica/android/Box;", "GetGetBox_IHandler")]
		public virtual unsafe global::Com.Googlecode.Leptonica.Android.Box GetBox (int p0)
		{
			if (id_getBox_I == IntPtr.Zero)
				id_getBox_I = JNIEnv.GetMethodID (class_ref, "getBox", "(I)Lcom/googlecode/leptonica/android/Box;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// The int argument is the only JValue. The Box that comes back is wrapped with
			// ownership of its local reference.
			if (ThresholdType != GetType ()) {
				return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Box> (JNIEnv.CallNonvirtualObjectMethod(  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getBox", "(I)Lcom/googlecode/leptonica/android/Box;"), __args), JniHandleOwnership.TransferLocalRef);
			} else {
				return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Box> (JNIEnv.CallObjectMethod (  Handle, id_getBox_I, __args), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getBoxGeometry_I;
#pragma warning disable 0169
		static Delegate GetGetBoxGeometry_IHandler ()
		{
			if (cb_getBoxGeometry_I == null)
				cb_getBoxGeometry_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetBoxGeometry_I);
			return cb_getBoxGeometry_I;
		}

		/// <summary>
		/// Copies the managed int[] into a fresh Java int array for the caller, so later changes
		/// Java makes to that array do not reach the managed one.
		/// </summary>
		static IntPtr n_GetBoxGeometry_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewArray (__this.GetBoxGeometry (p0));
		}
#pragma warning restore 0169

		static IntPtr id_getBoxGeometry_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='getBoxGeometry' and count(parameter)=1]"
		[Register ("getBoxGeometry", "(I)[I", "GetGetBoxGeometry_IHandler")]
		public virtual unsafe int[] GetBoxGeometry (int p0)
		{
			if (id_getBoxGeometry_I == IntPtr.Zero)
				id_getBoxGeometry_I = JNIEnv.GetMethodID (class_ref, "getBoxGeometry", "(I)[I");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (ThresholdType != GetType ()) {
				// Java returns an int array ([I). GetArray copies its elements into a new managed
				// int[] and takes over the local reference, so the result is a snapshot of the
				// array at this moment.
				return (int[]) JNIEnv.GetArray(JNIEnv.CallNonvirtualObjectMethod(  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getBoxGeometry", "(I)[I"), __args), JniHandleOwnership.TransferLocalRef, typeof (int));
			} else {
				return (int[]) JNIEnv.GetArray(JNIEnv.CallObjectMethod (  Handle, id_getBoxGeometry_I, __args), JniHandleOwnership.TransferLocalRef, typeof (int));
			}
		}

		static Delegate cb_getBoxGeometry_IarrayI;
#pragma warning disable 0169
		static Delegate GetGetBoxGeometry_IarrayIHandler ()
		{
			if (cb_getBoxGeometry_IarrayI == null)
				cb_getBoxGeometry_IarrayI = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr, bool>) n_GetBoxGeometry_IarrayI);
			return cb_getBoxGeometry_IarrayI;
		}

		/// <summary>
		/// The Java array is first copied into a managed int[]. The override works on that copy,
		/// and CopyArray then writes it back into the Java array so the Java caller sees the
		/// values. The write-back is skipped when Java passed a null array (zero handle) or the
		/// conversion gave null.
		/// </summary>
		static bool n_GetBoxGeometry_IarrayI (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			int[] p1 = (int[]) JNIEnv.GetArray(native_p1, JniHandleOwnership.DoNotTransfer, typeof (int));
			bool __ret = __this.GetBoxGeometry (p0, p1);
			if (native_p1 != IntPtr.Zero) {
				if (p1 != null) {
					JNIEnv.CopyArray (p1, native_p1);
				}
			}
			return __ret;
		}
#pragma warning restore 0169

		static IntPtr id_getBoxGeometry_IarrayI;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='getBoxGeometry' and count(parameter)=2]"
		[Register ("getBoxGeometry", "(I[I)Z", "GetGetBoxGeometry_IarrayIHandler")]
		public virtual unsafe bool GetBoxGeometry (int p0, int[] p1)
		{
			if (id_getBoxGeometry_IarrayI == IntPtr.Zero)
				id_getBoxGeometry_IarrayI = JNIEnv.GetMethodID (class_ref, "getBoxGeometry", "(I[I)Z");
			// Copies p1 into a new Java int array. The Java method writes into that copy, not into
			// p1 directly.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			bool __ret;
			// The finally block runs even if the call throws. In both outcomes, whatever Java
			// wrote is copied back into p1 and the local array reference is deleted.
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				if (ThresholdType != GetType ()) {
					__ret= JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getBoxGeometry", "(I[I)Z"), __args);
				} else {
					__ret= JNIEnv.CallBooleanMethod  (Handle, id_getBoxGeometry_IarrayI, __args);
				}
			} finally {
				// When p1 is null, nothing is copied back or deleted. Example: passing new int[4]
				// gives Java a four-element array, and after the call the four values it holds are
				// copied into that same managed array.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
			}
			GC.KeepAlive (p1);
			return __ret;
		}

		static Delegate cb_getBoxRect_I;
#pragma warning disable 0169
		static Delegate GetGetBoxRect_IHandler ()
		{
			if (cb_getBoxRect_I == null)
				cb_getBoxRect_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetBoxRect_I);
			return cb_getBoxRect_I;
		}

		/// <summary>
		/// Callback for getBoxRect. It returns the managed override's Rect for the given index as a
		/// local reference.
		/// </summary>
		static IntPtr n_GetBoxRect_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetBoxRect (p0));
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for getBoxRect with signature (I)Landroid/graphics/Rect;.
		/// </summary>
		static IntPtr id_getBoxRect_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='getBoxRect' and count(parameter)=1]"
		[Register ("getBoxRect", "(I)Landroid/graphics/Rect;", "GetGetBoxRect_IHandler")]
		public virtual unsafe global::Android.Graphics.Rect GetBoxRect (int p0)
		{
			if (id_getBoxRect_I == IntPtr.Zero)
				id_getBoxRect_I = JNIEnv.GetMethodID (class_ref, "getBoxRect", "(I)Landroid/graphics/Rect;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// Passes the index and wraps the returned android.graphics.Rect, which takes over its
			// local reference. The subclass branch goes nonvirtual as elsewhere.
			if (ThresholdType != GetType ()) {
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Rect> (JNIEnv.CallNonvirtualObjectMethod(  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getBoxRect", "(I)Landroid/graphics/Rect;"), __args), JniHandleOwnership.TransferLocalRef);
			} else {
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Rect> (JNIEnv.CallObjectMethod (  Handle, id_getBoxRect_I, __args), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getPix_I;
#pragma warning disable 0169
		static Delegate GetGetPix_IHandler ()
		{
			if (cb_getPix_I == null)
				cb_getPix_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetPix_I);
			return cb_getPix_I;
		}

		/// <summary>
		/// Callback for getPix. The possibly overridden GetPix result goes back to Java as a new
		/// local reference.
		/// </summary>
		static IntPtr n_GetPix_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetPix (p0));
		}
#pragma warning restore 0169

		static IntPtr id_getPix_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='getPix' and count(parameter)=1]"
		[Register ("getPix", "(I)Lcom/googlecode/leptonica/android/Pix;", "GetGetPix_IHandler")]
		public virtual unsafe global::Com.Googlecode.Leptonica.Android.Pix GetPix (int p0)
		{
			if (id_getPix_I == IntPtr.Zero)
				id_getPix_I = JNIEnv.GetMethodID (class_ref, "getPix", "(I)Lcom/googlecode/leptonica/android/Pix;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// The index is the single JValue. The returned Pix reference is owned by its new
			// wrapper.
			if (ThresholdType != GetType ()) {
				return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallNonvirtualObjectMethod(  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getPix", "(I)Lcom/googlecode/leptonica/android/Pix;"), __args), JniHandleOwnership.TransferLocalRef);
			} else {
				return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallObjectMethod (  Handle, id_getPix_I, __args), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_iterator;
#pragma warning disable 0169
		static Delegate GetIteratorHandler ()
		{
			if (cb_iterator == null)
				cb_iterator = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Iterator);
			return cb_iterator;
		}

		/// <summary>
		/// Callback for iterator. It lets a managed override supply the Java iterator that Java
		/// code receives.
		/// </summary>
		static IntPtr n_Iterator (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Iterator ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Implements Java.Lang.IIterable for this type. The java.util.Iterator that Java returns
		/// is wrapped as IIterator, and its members are then called through JNI.
		/// </summary>
		static IntPtr id_iterator;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='iterator' and count(parameter)=0]"
		[Register ("iterator", "()Ljava/util/Iterator;", "GetIteratorHandler")]
		public virtual unsafe global::Java.Util.IIterator Iterator ()
		{
			if (id_iterator == IntPtr.Zero)
				id_iterator = JNIEnv.GetMethodID (class_ref, "iterator", "()Ljava/util/Iterator;");
			if (ThresholdType != GetType ()) {
				return global::Java.Lang.Object.GetObject<global::Java.Util.IIterator> (JNIEnv.CallNonvirtualObjectMethod(  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "iterator", "()Ljava/util/Iterator;")), JniHandleOwnership.TransferLocalRef);
			} else {
				return global::Java.Lang.Object.GetObject<global::Java.Util.IIterator> (JNIEnv.CallObjectMethod (  Handle, id_iterator), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_join_Lcom_googlecode_leptonica_android_Pixa_;
#pragma warning disable 0169
		static Delegate GetJoin_Lcom_googlecode_leptonica_android_Pixa_Handler ()
		{
			if (cb_join_Lcom_googlecode_leptonica_android_Pixa_ == null)
				cb_join_Lcom_googlecode_leptonica_android_Pixa_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_Join_Lcom_googlecode_leptonica_android_Pixa_);
			return cb_join_Lcom_googlecode_leptonica_android_Pixa_;
		}

		/// <summary>
		/// Wraps both the receiver and the Pixa argument as borrowed references, then returns the
		/// managed Join result to Java as a boolean.
		/// </summary>
		static bool n_Join_Lcom_googlecode_leptonica_android_Pixa_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Googlecode.Leptonica.Android.Pixa p0 = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (native_p0, JniHandleOwnership.DoNotTransfer);
			return __this.Join (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for join with signature (Lcom/googlecode/leptonica/android/Pixa;)Z.
		/// </summary>
		static IntPtr id_join_Lcom_googlecode_leptonica_android_Pixa_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='join' and count(parameter)=1]"
		[Register ("join", "(Lcom/googlecode/leptonica/android/Pixa;)Z", "GetJoin_Lcom_googlecode_leptonica_android_Pixa_Handler")]
		public virtual unsafe bool Join (global::Com.Googlecode.Leptonica.Android.Pixa p0)
		{
			if (id_join_Lcom_googlecode_leptonica_android_Pixa_ == IntPtr.Zero)
				id_join_Lcom_googlecode_leptonica_android_Pixa_ = JNIEnv.GetMethodID (class_ref, "join", "(Lcom/googlecode/leptonica/android/Pixa;)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			bool __ret;
			// Java's boolean result is returned unchanged. The argument Pixa is passed by handle
			// only, so it is kept alive below until the call ends.
			if (ThresholdType != GetType ()) {
				__ret= JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "join", "(Lcom/googlecode/leptonica/android/Pixa;)Z"), __args);
			} else {
				__ret= JNIEnv.CallBooleanMethod  (Handle, id_join_Lcom_googlecode_leptonica_android_Pixa_, __args);
			}
			GC.KeepAlive (p0);
			return __ret;
		}

		static Delegate cb_mergeAndReplacePix_II;
#pragma warning disable 0169
		static Delegate GetMergeAndReplacePix_IIHandler ()
		{
			if (cb_mergeAndReplacePix_II == null)
				cb_mergeAndReplacePix_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_MergeAndReplacePix_II);
			return cb_mergeAndReplacePix_II;
		}

		/// <summary>
		/// Both ints pass straight through to the possibly overridden MergeAndReplacePix. No object
		/// conversion is needed.
		/// </summary>
		static void n_MergeAndReplacePix_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.MergeAndReplacePix (p0, p1);
		}
#pragma warning restore 0169

		static IntPtr id_mergeAndReplacePix_II;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='mergeAndReplacePix' and count(parameter)=2]"
		[Register ("mergeAndReplacePix", "(II)V", "GetMergeAndReplacePix_IIHandler")]
		public virtual unsafe void MergeAndReplacePix (int p0, int p1)
		{
			if (id_mergeAndReplacePix_II == IntPtr.Zero)
				id_mergeAndReplacePix_II = JNIEnv.GetMethodID (class_ref, "mergeAndReplacePix", "(II)V");
			// Only ints are passed, so no KeepAlive is needed after the call, unlike the members
			// that take objects.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			if (ThresholdType != GetType ()) {
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "mergeAndReplacePix", "(II)V"), __args);
			} else {
				JNIEnv.CallVoidMethod  (Handle, id_mergeAndReplacePix_II, __args);
			}
		}

		static Delegate cb_recycle;
#pragma warning disable 0169
		static Delegate GetRecycleHandler ()
		{
			if (cb_recycle == null)
				cb_recycle = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Recycle);
			return cb_recycle;
		}

		/// <summary>
		/// Callback for recycle. It resolves the wrapper from the this handle and runs the managed
		/// Recycle.
		/// </summary>
		static void n_Recycle (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Recycle ();
		}
#pragma warning restore 0169

		static IntPtr id_recycle;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='recycle' and count(parameter)=0]"
		[Register ("recycle", "()V", "GetRecycleHandler")]
		public virtual unsafe void Recycle ()
		{
			// No arguments, so no JValue array is built. This code calls Java's recycle only and
			// does not release or clear the wrapper's own Handle.
			if (id_recycle == IntPtr.Zero)
				id_recycle = JNIEnv.GetMethodID (class_ref, "recycle", "()V");
			if (ThresholdType != GetType ()) {
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "recycle", "()V"));
			} else {
				JNIEnv.CallVoidMethod  (Handle, id_recycle);
			}
		}

		static Delegate cb_replacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_;
#pragma warning disable 0169
		static Delegate GetReplacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_Handler ()
		{
			if (cb_replacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_ == null)
				cb_replacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, IntPtr, IntPtr>) n_ReplacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_);
			return cb_replacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_;
		}

		/// <summary>
		/// Argument order on the Java side is int, then Pix, then Box. Both object handles are
		/// borrowed from the caller, so DoNotTransfer is used.
		/// </summary>
		static void n_ReplacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Googlecode.Leptonica.Android.Pix p1 = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Com.Googlecode.Leptonica.Android.Box p2 = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Box> (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.ReplacePix (p0, p1, p2);
		}
#pragma warning restore 0169

		static IntPtr id_replacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='replacePix' and count(parameter)=3]"
		[Register ("replacePix", "(ILcom/googlecode/leptonica/android/Pix;Lcom/googlecode/leptonica/android/Box;)V", "GetReplacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_Handler")]
		public virtual unsafe void ReplacePix (int p0, global::Com.Googlecode.Leptonica.Android.Pix p1, global::Com.Googlecode.Leptonica.Android.Box p2)
		{
			if (id_replacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_ == IntPtr.Zero)
				id_replacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_ = JNIEnv.GetMethodID (class_ref, "replacePix", "(ILcom/googlecode/leptonica/android/Pix;Lcom/googlecode/leptonica/android/Box;)V");
			// Slots follow
			// (ILcom/googlecode/leptonica/android/Pix;Lcom/googlecode/leptonica/android/Box;)V:
			// the index first, then the two object handles.
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			if (ThresholdType != GetType ()) {
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "replacePix", "(ILcom/googlecode/leptonica/android/Pix;Lcom/googlecode/leptonica/android/Box;)V"), __args);
			} else {
				JNIEnv.CallVoidMethod  (Handle, id_replacePix_ILcom_googlecode_leptonica_android_Pix_Lcom_googlecode_leptonica_android_Box_, __args);
			}
			// Both object arguments are kept reachable until Java returns, because only their
			// handles sit in the JValue array.
			GC.KeepAlive (p1);
			GC.KeepAlive (p2);
		}

		static Delegate cb_size;
#pragma warning disable 0169
		static Delegate GetSizeHandler ()
		{
			if (cb_size == null)
				cb_size = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_Size);
			return cb_size;
		}

		/// <summary>
		/// Callback for size. It reports the managed Size result to Java, so an override changes
		/// what Java code sees.
		/// </summary>
		static int n_Size (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Size ();
		}
#pragma warning restore 0169

		static IntPtr id_size;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='size' and count(parameter)=0]"
		[Register ("size", "()I", "GetSizeHandler")]
		public virtual unsafe int Size ()
		{
			// Cached ID for size with signature ()I. The result is the raw int from Java, with no
			// range check here.
			if (id_size == IntPtr.Zero)
				id_size = JNIEnv.GetMethodID (class_ref, "size", "()I");
			if (ThresholdType != GetType ()) {
				return JNIEnv.CallNonvirtualIntMethod (  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "size", "()I"));
			} else {
				return JNIEnv.CallIntMethod (  Handle, id_size);
			}
		}

		static Delegate cb_sort_II;
#pragma warning disable 0169
		static Delegate GetSort_IIHandler ()
		{
			if (cb_sort_II == null)
				cb_sort_II = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, IntPtr>) n_Sort_II);
			return cb_sort_II;
		}

		/// <summary>
		/// Callback for sort. The managed Sort result is handed back to Java as a new local
		/// reference.
		/// </summary>
		static IntPtr n_Sort_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Sort (p0, p1));
		}
#pragma warning restore 0169

		static IntPtr id_sort_II;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='sort' and count(parameter)=2]"
		[Register ("sort", "(II)Lcom/googlecode/leptonica/android/Pixa;", "GetSort_IIHandler")]
		public virtual unsafe global::Com.Googlecode.Leptonica.Android.Pixa Sort (int p0, int p1)
		{
			if (id_sort_II == IntPtr.Zero)
				id_sort_II = JNIEnv.GetMethodID (class_ref, "sort", "(II)Lcom/googlecode/leptonica/android/Pixa;");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			// Both ints are passed in order without checks here. The Pixa that Java returns is
			// wrapped with ownership of its local reference.
			if (ThresholdType != GetType ()) {
				return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (JNIEnv.CallNonvirtualObjectMethod(  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "sort", "(II)Lcom/googlecode/leptonica/android/Pixa;"), __args), JniHandleOwnership.TransferLocalRef);
			} else {
				return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (JNIEnv.CallObjectMethod (  Handle, id_sort_II, __args), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_writeToFileRandomCmap_Ljava_io_File_;
#pragma warning disable 0169
		static Delegate GetWriteToFileRandomCmap_Ljava_io_File_Handler ()
		{
			if (cb_writeToFileRandomCmap_Ljava_io_File_ == null)
				cb_writeToFileRandomCmap_Ljava_io_File_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_WriteToFileRandomCmap_Ljava_io_File_);
			return cb_writeToFileRandomCmap_Ljava_io_File_;
		}

		/// <summary>
		/// Wraps the java.io.File argument as borrowed and returns the managed override's boolean
		/// to Java.
		/// </summary>
		static bool n_WriteToFileRandomCmap_Ljava_io_File_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Googlecode.Leptonica.Android.Pixa __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.IO.File p0 = global::Java.Lang.Object.GetObject<global::Java.IO.File> (native_p0, JniHandleOwnership.DoNotTransfer);
			return __this.WriteToFileRandomCmap (p0);
		}
#pragma warning restore 0169

		static IntPtr id_writeToFileRandomCmap_Ljava_io_File_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa']/method[@name='writeToFileRandomCmap' and count(parameter)=1]"
		[Register ("writeToFileRandomCmap", "(Ljava/io/File;)Z", "GetWriteToFileRandomCmap_Ljava_io_File_Handler")]
		public virtual unsafe bool WriteToFileRandomCmap (global::Java.IO.File p0)
		{
			if (id_writeToFileRandomCmap_Ljava_io_File_ == IntPtr.Zero)
				id_writeToFileRandomCmap_Ljava_io_File_ = JNIEnv.GetMethodID (class_ref, "writeToFileRandomCmap", "(Ljava/io/File;)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			bool __ret;
			// Passes the File handle and returns Java's boolean. Any file access happens in the
			// Java method, not here.
			if (ThresholdType != GetType ()) {
				__ret= JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "writeToFileRandomCmap", "(Ljava/io/File;)Z"), __args);
			} else {
				__ret= JNIEnv.CallBooleanMethod  (Handle, id_writeToFileRandomCmap_Ljava_io_File_, __args);
			}
			// Keeps the File wrapper reachable until after the call, so its handle stays valid
			// while Java uses it.
			GC.KeepAlive (p0);
			return __ret;
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa.PixIterator']"
		[global::Android.Runtime.Register ("com/googlecode/leptonica/android/Pixa$PixIterator", DoNotGenerateAcw=true)]
		public class PixIterator : global::Java.Lang.Object, global::Java.Util.IIterator {

			/// <summary>
			/// Separate cache from Pixa's, because the nested Java class is distinct and is named
			/// with a dollar sign.
			/// </summary>
			static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/googlecode/leptonica/android/Pixa$PixIterator", ref java_class_handle);
				}
			}
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Used like Pixa's ThresholdType: a C# subclass of PixIterator makes the calls below
			/// bind nonvirtually to this Java class.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (PixIterator); }
			}

			/// <summary>
			/// The only constructor, and it is protected, so outside subclasses, managed code gets
			/// instances only by wrapping existing Java objects.
			/// </summary>
			protected PixIterator (IntPtr javaReference, JniHandleOwnership transfer)
				: base (javaReference, transfer)
			{
			}

			static Delegate cb_hasNext;
#pragma warning disable 0169
			static Delegate GetHasNextHandler ()
			{
				if (cb_hasNext == null)
					cb_hasNext = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_HasNext);
				return cb_hasNext;
			}

			/// <summary>
			/// Callback for hasNext. It returns the managed HasNext, which may be a subclass
			/// override.
			/// </summary>
			static bool n_HasNext (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Googlecode.Leptonica.Android.Pixa.PixIterator __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa.PixIterator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.HasNext;
			}
#pragma warning restore 0169

			static IntPtr id_hasNext;
			public virtual unsafe bool HasNext {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa.PixIterator']/method[@name='hasNext' and count(parameter)=0]"
				[Register ("hasNext", "()Z", "GetHasNextHandler")]
				get {
					// Cached ID for hasNext with signature ()Z. The boolean from Java is returned
					// without change.
					if (id_hasNext == IntPtr.Zero)
						id_hasNext = JNIEnv.GetMethodID (class_ref, "hasNext", "()Z");
					if (ThresholdType != GetType ()) {
						return JNIEnv.CallNonvirtualBooleanMethod (  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "hasNext", "()Z"));
					} else {
						return JNIEnv.CallBooleanMethod (  Handle, id_hasNext);
					}
				}
			}

			static Delegate cb_next;
#pragma warning disable 0169
			static Delegate GetNextHandler ()
			{
				if (cb_next == null)
					cb_next = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Next);
				return cb_next;
			}

			/// <summary>
			/// Callback for next. The object from the managed Next goes back to Java as a new local
			/// reference.
			/// </summary>
			static IntPtr n_Next (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Googlecode.Leptonica.Android.Pixa.PixIterator __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa.PixIterator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Next ());
			}
#pragma warning restore 0169

			/// <summary>
			/// Cached ID for next, whose Java signature declares a Pix return value.
			/// </summary>
			static IntPtr id_next;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa.PixIterator']/method[@name='next' and count(parameter)=0]"
			[Register ("next", "()Lcom/googlecode/leptonica/android/Pix;", "GetNextHandler")]
			public virtual unsafe global::Java.Lang.Object Next ()
			{
				if (id_next == IntPtr.Zero)
					id_next = JNIEnv.GetMethodID (class_ref, "next", "()Lcom/googlecode/leptonica/android/Pix;");
				// The managed return type is the general Java.Lang.Object even though the Java
				// signature names Pix, so callers needing a Pix must convert the result
				// themselves.
				if (ThresholdType != GetType ()) {
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod(  Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "next", "()Lcom/googlecode/leptonica/android/Pix;")), JniHandleOwnership.TransferLocalRef);
				} else {
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod (  Handle, id_next), JniHandleOwnership.TransferLocalRef);
				}
			}

			static Delegate cb_remove;
#pragma warning disable 0169
			static Delegate GetRemoveHandler ()
			{
				if (cb_remove == null)
					cb_remove = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Remove);
				return cb_remove;
			}

			/// <summary>
			/// Callback for remove. It forwards to the possibly overridden managed Remove.
			/// </summary>
			static void n_Remove (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Googlecode.Leptonica.Android.Pixa.PixIterator __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pixa.PixIterator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Remove ();
			}
#pragma warning restore 0169

			static IntPtr id_remove;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Pixa.PixIterator']/method[@name='remove' and count(parameter)=0]"
			[Register ("remove", "()V", "GetRemoveHandler")]
			public virtual unsafe void Remove ()
			{
				// No arguments are passed. Whatever remove does happens entirely in the Java
				// implementation reached by this call.
				if (id_remove == IntPtr.Zero)
					id_remove = JNIEnv.GetMethodID (class_ref, "remove", "()V");
				if (ThresholdType != GetType ()) {
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "remove", "()V"));
				} else {
					JNIEnv.CallVoidMethod  (Handle, id_remove);
				}
			}

		}
	}
}
