/*
 * Gives C# callers the static rotation methods of the Java class
 * com/googlecode/leptonica/android/Rotate over JNI. RotateOrth and the three InvokeRotate
 * overloads each resolve their own Java method ID on first use. They pass the Pix handle and
 * numeric arguments in a stack buffer and wrap the returned Java reference as a Pix. The overloads
 * map to distinct Java signatures, so each keeps a separate cached ID; they share only the class
 * reference from class_ref. The public constructor creates a Java Rotate object, or the Java peer
 * of a managed subclass.
 */
using System;
using Android.Runtime;
using Com.Googlecode.Leptonica.Android;

namespace Com.Googlecode.Leptonica.Android {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Rotate']"
	[global::Android.Runtime.Register ("com/googlecode/leptonica/android/Rotate", DoNotGenerateAcw=true)]
	public class Rotate : global::Java.Lang.Object {
		/// <summary>
		/// Cached global class reference; class_ref fills it on the first read and reuses it
		/// afterwards.
		/// </summary>
		internal  static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/googlecode/leptonica/android/Rotate", ref java_class_handle);
			}
		}

		/// <summary>
		/// Lets the base class tell an exact Rotate apart from a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Rotate); }
		}

		/// <summary>
		/// Used when a Java Rotate reference already exists and only needs a managed wrapper;
		/// transfer says who releases it.
		/// </summary>
		protected Rotate (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Rotate']/constructor[@name='Rotate' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public Rotate () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Stops early when the base constructor already attached a Java object, so an object
			// Java built is not created twice.
			if (Handle != IntPtr.Zero)
				return;

			// A subclass is created through its own Java type, found from GetType(), with the
			// no-argument signature.
			if (GetType () != typeof (Rotate)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			// The constructor ID is looked up once and kept in id_ctor for later constructions.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Rotate']/method[@name='rotateOrth' and count(parameter)=2 and parameter[1][@type='com.googlecode.leptonica.android.Pix'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("rotateOrth", "(Lcom/googlecode/leptonica/android/Pix;I)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix RotateOrth (global::Com.Googlecode.Leptonica.Android.Pix p0, int p1)
		{
			// The ID depends on both name and full JNI signature, so rotateOrth is cached apart
			// from the rotate overloads.
			if (id_rotateOrth_Lcom_googlecode_leptonica_android_Pix_I == IntPtr.Zero)
				id_rotateOrth_Lcom_googlecode_leptonica_android_Pix_I = JNIEnv.GetStaticMethodID (class_ref, "rotateOrth", "(Lcom/googlecode/leptonica/android/Pix;I)Lcom/googlecode/leptonica/android/Pix;");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			// p1 goes over as a Java int with no check here; any range rule belongs to the Java
			// method.
			__args [1] = new JValue (p1);
			// A Java null result comes back as null; otherwise the Pix wrapper takes over the
			// local reference.
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_rotateOrth_Lcom_googlecode_leptonica_android_Pix_I, __args), JniHandleOwnership.TransferLocalRef);
			// Keeps the source Pix wrapper reachable until the Java call returns, so its Java
			// reference stays valid.
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_rotateOrth_Lcom_googlecode_leptonica_android_Pix_I;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Rotate']/field[@name='ROTATE_QUALITY']"
		[global::Android.Runtime.Register ("ROTATE_QUALITY")]
		public const bool RotateQuality = (bool) true;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Rotate']/method[@name='rotate' and count(parameter)=2 and parameter[1][@type='com.googlecode.leptonica.android.Pix'] and parameter[2][@type='float']]"
		[global::Android.Runtime.Register ("rotate", "(Lcom/googlecode/leptonica/android/Pix;F)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix InvokeRotate (global::Com.Googlecode.Leptonica.Android.Pix p0, float p1)
		{
			// Matches the (Pix, float) Java signature. Each overload caches its own ID because JNI
			// resolves methods by name and signature together.
			if (id_rotate_Lcom_googlecode_leptonica_android_Pix_F == IntPtr.Zero)
				id_rotate_Lcom_googlecode_leptonica_android_Pix_F = JNIEnv.GetStaticMethodID (class_ref, "rotate", "(Lcom/googlecode/leptonica/android/Pix;F)Lcom/googlecode/leptonica/android/Pix;");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			// The float is passed as a Java float without conversion or rounding.
			__args [1] = new JValue (p1);
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_rotate_Lcom_googlecode_leptonica_android_Pix_F, __args), JniHandleOwnership.TransferLocalRef);
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_rotate_Lcom_googlecode_leptonica_android_Pix_F;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Rotate']/method[@name='rotate' and count(parameter)=3 and parameter[1][@type='com.googlecode.leptonica.android.Pix'] and parameter[2][@type='float'] and parameter[3][@type='boolean']]"
		[global::Android.Runtime.Register ("rotate", "(Lcom/googlecode/leptonica/android/Pix;FZ)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix InvokeRotate (global::Com.Googlecode.Leptonica.Android.Pix p0, float p1, bool p2)
		{
			// Same path as the two-argument overload, with a third value passed as a Java boolean.
			if (id_rotate_Lcom_googlecode_leptonica_android_Pix_FZ == IntPtr.Zero)
				id_rotate_Lcom_googlecode_leptonica_android_Pix_FZ = JNIEnv.GetStaticMethodID (class_ref, "rotate", "(Lcom/googlecode/leptonica/android/Pix;FZ)Lcom/googlecode/leptonica/android/Pix;");
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_rotate_Lcom_googlecode_leptonica_android_Pix_FZ, __args), JniHandleOwnership.TransferLocalRef);
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_rotate_Lcom_googlecode_leptonica_android_Pix_FZ;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Rotate']/method[@name='rotate' and count(parameter)=4 and parameter[1][@type='com.googlecode.leptonica.android.Pix'] and parameter[2][@type='float'] and parameter[3][@type='boolean'] and parameter[4][@type='boolean']]"
		[global::Android.Runtime.Register ("rotate", "(Lcom/googlecode/leptonica/android/Pix;FZZ)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix InvokeRotate (global::Com.Googlecode.Leptonica.Android.Pix p0, float p1, bool p2, bool p3)
		{
			// Arguments are stored in declaration order, which must match the (Pix, float,
			// boolean, boolean) signature looked up here.
			if (id_rotate_Lcom_googlecode_leptonica_android_Pix_FZZ == IntPtr.Zero)
				id_rotate_Lcom_googlecode_leptonica_android_Pix_FZZ = JNIEnv.GetStaticMethodID (class_ref, "rotate", "(Lcom/googlecode/leptonica/android/Pix;FZZ)Lcom/googlecode/leptonica/android/Pix;");
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			__args [3] = new JValue (p3);
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_rotate_Lcom_googlecode_leptonica_android_Pix_FZZ, __args), JniHandleOwnership.TransferLocalRef);
			// Only p0 needs keeping alive: the float and booleans were copied by value into the
			// buffer.
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_rotate_Lcom_googlecode_leptonica_android_Pix_FZZ;

	}
}
