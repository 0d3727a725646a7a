/*
 * Binds the static scaling methods of the Java class com/googlecode/leptonica/android/Scale and
 * its nested Java enum Scale$ScaleType for C# callers. Each scaling method looks up its Java
 * method ID once, places the Pix handle and numeric arguments in a stack buffer, calls Java and
 * wraps the returned reference as a Pix. ScaleToSize also takes a ScaleType, passed by its Java
 * handle. Callers get those values from the Fill, Fit and FitShrink properties or from ValueOf and
 * Values, which read the Java enum on each call. The nested type keeps its own class reference and
 * ID caches, separate from Scale's.
 */
using System;
using Android.Runtime;

namespace Com.Googlecode.Leptonica.Android {

	[global::Android.Runtime.Register ("com/googlecode/leptonica/android/Scale", DoNotGenerateAcw=true)]
	public class Scale : global::Java.Lang.Object {
		/// <summary>
		/// Holds the Scale class reference once class_ref has looked it up; ScaleType keeps its
		/// own.
		/// </summary>
		internal  static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/googlecode/leptonica/android/Scale", ref java_class_handle);
			}
		}

		/// <summary>
		/// The base class checks these to decide whether the instance is an exact Scale or a
		/// managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Scale); }
		}

		/// <summary>
		/// Wraps an existing Java Scale reference; the transfer mode sets who later releases it.
		/// </summary>
		protected Scale (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale']/constructor[@name='Scale' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public Scale () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle attached by the base constructor means the Java object already exists, so
			// construction stops here.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass is created through its own Java type rather than the Scale
			// constructor ID.
			if (GetType () != typeof (Scale)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			// Resolved on the first direct construction and reused afterwards.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			// The wrapper takes over the new local reference; FinishCreateInstance then runs the
			// Java constructor.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale']/method[@name='scale' and count(parameter)=2 and parameter[1][@type='com.googlecode.leptonica.android.Pix'] and parameter[2][@type='float']]"
		[global::Android.Runtime.Register ("scale", "(Lcom/googlecode/leptonica/android/Pix;F)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix InvokeScale (global::Com.Googlecode.Leptonica.Android.Pix p0, float p1)
		{
			// The one-float and two-float overloads have different JNI signatures and so separate
			// cached IDs.
			if (id_scale_Lcom_googlecode_leptonica_android_Pix_F == IntPtr.Zero)
				id_scale_Lcom_googlecode_leptonica_android_Pix_F = JNIEnv.GetStaticMethodID (class_ref, "scale", "(Lcom/googlecode/leptonica/android/Pix;F)Lcom/googlecode/leptonica/android/Pix;");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			// The Pix wrapper takes over the returned local reference; a Java null result yields
			// null.
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_scale_Lcom_googlecode_leptonica_android_Pix_F, __args), JniHandleOwnership.TransferLocalRef);
			// Keeps the source wrapper alive so its Java reference stays valid through the call.
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_scale_Lcom_googlecode_leptonica_android_Pix_F;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale']/method[@name='scale' and count(parameter)=3 and parameter[1][@type='com.googlecode.leptonica.android.Pix'] and parameter[2][@type='float'] and parameter[3][@type='float']]"
		[global::Android.Runtime.Register ("scale", "(Lcom/googlecode/leptonica/android/Pix;FF)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix InvokeScale (global::Com.Googlecode.Leptonica.Android.Pix p0, float p1, float p2)
		{
			// Here p1 and p2 go over as two Java floats in that order, matching the (Pix, float,
			// float) signature.
			if (id_scale_Lcom_googlecode_leptonica_android_Pix_FF == IntPtr.Zero)
				id_scale_Lcom_googlecode_leptonica_android_Pix_FF = JNIEnv.GetStaticMethodID (class_ref, "scale", "(Lcom/googlecode/leptonica/android/Pix;FF)Lcom/googlecode/leptonica/android/Pix;");
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_scale_Lcom_googlecode_leptonica_android_Pix_FF, __args), JniHandleOwnership.TransferLocalRef);
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_scale_Lcom_googlecode_leptonica_android_Pix_FF;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale']/method[@name='scaleToSize' and count(parameter)=4 and parameter[1][@type='com.googlecode.leptonica.android.Pix'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='com.googlecode.leptonica.android.Scale.ScaleType']]"
		[global::Android.Runtime.Register ("scaleToSize", "(Lcom/googlecode/leptonica/android/Pix;IILcom/googlecode/leptonica/android/Scale$ScaleType;)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix ScaleToSize (global::Com.Googlecode.Leptonica.Android.Pix p0, int p1, int p2, global::Com.Googlecode.Leptonica.Android.Scale.ScaleType p3)
		{
			// The signature names the nested type as Scale$ScaleType, with the dollar sign JNI
			// uses for inner classes, not the C# dot.
			if (id_scaleToSize_Lcom_googlecode_leptonica_android_Pix_IILcom_googlecode_leptonica_android_Scale_ScaleType_ == IntPtr.Zero)
				id_scaleToSize_Lcom_googlecode_leptonica_android_Pix_IILcom_googlecode_leptonica_android_Scale_ScaleType_ = JNIEnv.GetStaticMethodID (class_ref, "scaleToSize", "(Lcom/googlecode/leptonica/android/Pix;IILcom/googlecode/leptonica/android/Scale$ScaleType;)Lcom/googlecode/leptonica/android/Pix;");
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			// The enum value travels as its Java handle; a null ScaleType passes a Java null.
			__args [3] = new JValue (p3);
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_scaleToSize_Lcom_googlecode_leptonica_android_Pix_IILcom_googlecode_leptonica_android_Scale_ScaleType_, __args), JniHandleOwnership.TransferLocalRef);
			GC.KeepAlive (p0);
			// The ScaleType wrapper is kept alive too, since Java reads its handle during the call
			// just as it reads the Pix handle.
			GC.KeepAlive (p3);
			return __ret;
		}
		static IntPtr id_scaleToSize_Lcom_googlecode_leptonica_android_Pix_IILcom_googlecode_leptonica_android_Scale_ScaleType_;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale']/method[@name='scaleWithoutSharpening' and count(parameter)=2 and parameter[1][@type='com.googlecode.leptonica.android.Pix'] and parameter[2][@type='float']]"
		[global::Android.Runtime.Register ("scaleWithoutSharpening", "(Lcom/googlecode/leptonica/android/Pix;F)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix ScaleWithoutSharpening (global::Com.Googlecode.Leptonica.Android.Pix p0, float p1)
		{
			// This is a separately named Java method, so its ID has its own cache field.
			if (id_scaleWithoutSharpening_Lcom_googlecode_leptonica_android_Pix_F == IntPtr.Zero)
				id_scaleWithoutSharpening_Lcom_googlecode_leptonica_android_Pix_F = JNIEnv.GetStaticMethodID (class_ref, "scaleWithoutSharpening", "(Lcom/googlecode/leptonica/android/Pix;F)Lcom/googlecode/leptonica/android/Pix;");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_scaleWithoutSharpening_Lcom_googlecode_leptonica_android_Pix_F, __args), JniHandleOwnership.TransferLocalRef);
			// As with the other scaling calls, only the Pix wrapper needs keeping alive; the float
			// was copied into the buffer.
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_scaleWithoutSharpening_Lcom_googlecode_leptonica_android_Pix_F;

		// Metadata.xml XPath class reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale.ScaleType']"
		[global::Android.Runtime.Register ("com/googlecode/leptonica/android/Scale$ScaleType", DoNotGenerateAcw=true)]
		public sealed class ScaleType : global::Java.Lang.Enum {
			/// <summary>
			/// Field IDs of the three Java enum constants, each resolved on the first read of its
			/// property and then reused.
			/// </summary>
			static IntPtr FILL_jfieldId;
			static IntPtr FIT_jfieldId;
			static IntPtr FIT_SHRINK_jfieldId;
			/// <summary>
			/// Class reference of Scale$ScaleType itself, cached apart from the outer Scale
			/// reference.
			/// </summary>
			internal  static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/googlecode/leptonica/android/Scale$ScaleType", ref java_class_handle);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale.ScaleType']/field[@name='FILL']"
			[global::Android.Runtime.Register ("FILL")]
			public static global::Com.Googlecode.Leptonica.Android.Scale.ScaleType Fill {
				get {
					// Only the field ID is cached. The static field is read from Java on every
					// access, and the returned local reference is handed to the wrapper.
					if (FILL_jfieldId == IntPtr.Zero)
						FILL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FILL", "Lcom/googlecode/leptonica/android/Scale$ScaleType;");
					return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Scale.ScaleType> (JNIEnv.GetStaticObjectField (class_ref, FILL_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale.ScaleType']/field[@name='FIT']"
			[global::Android.Runtime.Register ("FIT")]
			public static global::Com.Googlecode.Leptonica.Android.Scale.ScaleType Fit {
				get {
					// Same lookup-then-read pattern as Fill, against the FIT field.
					if (FIT_jfieldId == IntPtr.Zero)
						FIT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FIT", "Lcom/googlecode/leptonica/android/Scale$ScaleType;");
					return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Scale.ScaleType> (JNIEnv.GetStaticObjectField (class_ref, FIT_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale.ScaleType']/field[@name='FIT_SHRINK']"
			[global::Android.Runtime.Register ("FIT_SHRINK")]
			public static global::Com.Googlecode.Leptonica.Android.Scale.ScaleType FitShrink {
				get {
					// Same pattern again, against the FIT_SHRINK field.
					if (FIT_SHRINK_jfieldId == IntPtr.Zero)
						FIT_SHRINK_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FIT_SHRINK", "Lcom/googlecode/leptonica/android/Scale$ScaleType;");
					return global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Scale.ScaleType> (JNIEnv.GetStaticObjectField (class_ref, FIT_SHRINK_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// ScaleType is sealed, so these always name the Java enum class and this exact type.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ScaleType); }
			}

			/// <summary>
			/// Internal, so code outside this assembly cannot build one and must use the static
			/// properties, ValueOf or Values.
			/// </summary>
			internal ScaleType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static IntPtr id_valueOf_Ljava_lang_String_;

			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale.ScaleType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/googlecode/leptonica/android/Scale$ScaleType;", "")]
			public static unsafe global::Com.Googlecode.Leptonica.Android.Scale.ScaleType ValueOf (string p0)
			{
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/googlecode/leptonica/android/Scale$ScaleType;");
				// Converts the C# string to a Java string local reference; a null string gives a
				// zero handle, which Java receives as null.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				// The finally block deletes the string reference even when the call throws, so
				// repeated lookups do not pile up local references.
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_p0);
					// Java enum valueOf matches names exactly and throws IllegalArgumentException
					// when nothing matches, so "fit" fails where "FIT" succeeds.
					global::Com.Googlecode.Leptonica.Android.Scale.ScaleType __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Scale.ScaleType> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
					return __ret;
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			static IntPtr id_values;

			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='Scale.ScaleType']/method[@name='values' and count(parameter)=0]"
			[global::Android.Runtime.Register ("values", "()[Lcom/googlecode/leptonica/android/Scale$ScaleType;", "")]
			public static global::Com.Googlecode.Leptonica.Android.Scale.ScaleType[] Values ()
			{
				// Only the method ID is cached; each call still asks Java for the constants.
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/googlecode/leptonica/android/Scale$ScaleType;");
			// GetArray takes over the returned local reference and builds a managed ScaleType
			// array from its elements. Java's values() returns a fresh array each time, so editing
			// the result affects no later call.
			return (global::Com.Googlecode.Leptonica.Android.Scale.ScaleType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Googlecode.Leptonica.Android.Scale.ScaleType));
			}

		}

	}
}
