/*
 * Exposes the static image-loading calls of the Java class
 * com/googlecode/leptonica/android/ReadFile to C# through JNI. Each static method resolves its
 * Java method ID once into a static field. It then puts its arguments in a stack-allocated JValue
 * buffer and calls the Java method. It wraps the returned reference as a managed Pix, except
 * ReplaceBytes8, which returns the raw boolean. Byte arrays are passed as new Java copies, and
 * those copies are written back into the caller's array after the call, so Java-side writes show
 * up in managed memory.
 */
using System;
using Android.Runtime;

namespace Com.Googlecode.Leptonica.Android {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='ReadFile']"
	[global::Android.Runtime.Register ("com/googlecode/leptonica/android/ReadFile", DoNotGenerateAcw=true)]
	public class ReadFile : global::Java.Lang.Object {
		/// <summary>
		/// Global reference to the Java class; zero until class_ref first runs, then reused by
		/// every member.
		/// </summary>
		internal  static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// FindClass with a ref argument looks the class up only while the cached handle is
				// zero, so members go through this getter instead of calling FindClass themselves.
				return JNIEnv.FindClass ("com/googlecode/leptonica/android/ReadFile", ref java_class_handle);
			}
		}

		/// <summary>
		/// The Java.Lang.Object base compares these with the instance's real type to tell an exact
		/// ReadFile from a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ReadFile); }
		}

		/// <summary>
		/// Wraps a Java reference that already exists; transfer decides whether this wrapper takes
		/// over that reference or leaves it with the caller.
		/// </summary>
		protected ReadFile (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='ReadFile']/constructor[@name='ReadFile' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public ReadFile () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means the base constructor already attached a Java object, as when
			// Java itself creates the instance, so a second one must not be made.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass needs a Java object of its own Java type, so creation is keyed by
			// GetType() rather than by the ReadFile constructor ID.
			if (GetType () != typeof (ReadFile)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			// The wrapper takes over the new local reference, and FinishCreateInstance then runs
			// the Java constructor on it.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='ReadFile']/method[@name='readBitmap' and count(parameter)=1 and parameter[1][@type='android.graphics.Bitmap']]"
		[global::Android.Runtime.Register ("readBitmap", "(Landroid/graphics/Bitmap;)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix ReadBitmap (global::Android.Graphics.Bitmap p0)
		{
			// Zero means not yet resolved. The lookup uses the exact JNI signature, which must
			// stay in step with the Register attribute above.
			if (id_readBitmap_Landroid_graphics_Bitmap_ == IntPtr.Zero)
				id_readBitmap_Landroid_graphics_Bitmap_ = JNIEnv.GetStaticMethodID (class_ref, "readBitmap", "(Landroid/graphics/Bitmap;)Lcom/googlecode/leptonica/android/Pix;");
			// The buffer lives on the stack and is only valid for the call below.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// The Pix wrapper takes over the returned local reference; a Java null result gives
			// null.
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_readBitmap_Landroid_graphics_Bitmap_, __args), JniHandleOwnership.TransferLocalRef);
			// Keeps the Bitmap wrapper reachable until the Java call ends, so its Java reference
			// cannot be released mid-call.
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_readBitmap_Landroid_graphics_Bitmap_;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='ReadFile']/method[@name='readBytes8' and count(parameter)=3 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[global::Android.Runtime.Register ("readBytes8", "([BII)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix ReadBytes8 (byte[] p0, int p1, int p2)
		{
			if (id_readBytes8_arrayBII == IntPtr.Zero)
				id_readBytes8_arrayBII = JNIEnv.GetStaticMethodID (class_ref, "readBytes8", "([BII)Lcom/googlecode/leptonica/android/Pix;");
			// Copies the managed bytes into a new Java byte array; a null array gives a zero
			// handle, which Java receives as null.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_readBytes8_arrayBII, __args), JniHandleOwnership.TransferLocalRef);
			// Skipped for a null array, since no Java array exists. Otherwise the Java array is
			// copied back over the managed one. For example, if Java changed byte 0 of a 4-byte
			// array, the caller sees that change. The local reference is then released.
			if (p0 != null) {
				JNIEnv.CopyArray (native_p0, p0);
				JNIEnv.DeleteLocalRef (native_p0);
			}
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_readBytes8_arrayBII;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='ReadFile']/method[@name='readFile' and count(parameter)=1 and parameter[1][@type='java.io.File']]"
		[global::Android.Runtime.Register ("readFile", "(Ljava/io/File;)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix InvokeReadFile (global::Java.IO.File p0)
		{
			if (id_readFile_Ljava_io_File_ == IntPtr.Zero)
				id_readFile_Ljava_io_File_ = JNIEnv.GetStaticMethodID (class_ref, "readFile", "(Ljava/io/File;)Lcom/googlecode/leptonica/android/Pix;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_readFile_Ljava_io_File_, __args), JniHandleOwnership.TransferLocalRef);
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_readFile_Ljava_io_File_;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='ReadFile']/method[@name='readMem' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[global::Android.Runtime.Register ("readMem", "([B)Lcom/googlecode/leptonica/android/Pix;", "")]
		public static unsafe global::Com.Googlecode.Leptonica.Android.Pix ReadMem (byte[] p0)
		{
			if (id_readMem_arrayB == IntPtr.Zero)
				id_readMem_arrayB = JNIEnv.GetStaticMethodID (class_ref, "readMem", "([B)Lcom/googlecode/leptonica/android/Pix;");
			// Same copy-in, copy-back handling as ReadBytes8: the whole array goes to Java here
			// and returns after the call.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			global::Com.Googlecode.Leptonica.Android.Pix __ret = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Leptonica.Android.Pix> (JNIEnv.CallStaticObjectMethod  (class_ref, id_readMem_arrayB, __args), JniHandleOwnership.TransferLocalRef);
			if (p0 != null) {
				JNIEnv.CopyArray (native_p0, p0);
				JNIEnv.DeleteLocalRef (native_p0);
			}
			GC.KeepAlive (p0);
			return __ret;
		}
		static IntPtr id_readMem_arrayB;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.leptonica.android']/class[@name='ReadFile']/method[@name='replaceBytes8' and count(parameter)=4 and parameter[1][@type='com.googlecode.leptonica.android.Pix'] and parameter[2][@type='byte[]'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[global::Android.Runtime.Register ("replaceBytes8", "(Lcom/googlecode/leptonica/android/Pix;[BII)Z", "")]
		public static unsafe bool ReplaceBytes8 (global::Com.Googlecode.Leptonica.Android.Pix p0, byte[] p1, int p2, int p3)
		{
			if (id_replaceBytes8_Lcom_googlecode_leptonica_android_Pix_arrayBII == IntPtr.Zero)
				id_replaceBytes8_Lcom_googlecode_leptonica_android_Pix_arrayBII = JNIEnv.GetStaticMethodID (class_ref, "replaceBytes8", "(Lcom/googlecode/leptonica/android/Pix;[BII)Z");
			// The Pix goes over as its existing Java handle, while the bytes are copied into a new
			// Java array.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue (p2);
			__args [3] = new JValue (p3);
			// A boolean result carries no reference, so nothing needs wrapping or releasing.
			bool __ret = JNIEnv.CallStaticBooleanMethod  (class_ref, id_replaceBytes8_Lcom_googlecode_leptonica_android_Pix_arrayBII, __args);
			if (p1 != null) {
				JNIEnv.CopyArray (native_p1, p1);
				JNIEnv.DeleteLocalRef (native_p1);
			}
			// Keeps both wrappers reachable until the call and the copy-back have finished.
			GC.KeepAlive (p0);
			GC.KeepAlive (p1);
			return __ret;
		}
		static IntPtr id_replaceBytes8_Lcom_googlecode_leptonica_android_Pix_arrayBII;

	}
}
