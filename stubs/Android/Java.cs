// Android host stand-in: the Java.* classes, Android.Runtime and Android.Util the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose() { }
    }

    public interface IRunnable { void Run(); }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public void Run() => action();
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class IllegalStateException : Exception { }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";
        public File(string path) { Path = path; }
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child)) { }
        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        /// <summary>
        /// Mkdir creates any missing parents and always returns true. Java returns false when the
        /// parent is missing or the directory already exists.
        /// </summary>
        public bool Mkdir() => Mkdirs();
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(Path); return true; }

        /// <summary>
        /// A directory that is not empty throws IOException here, where Java's delete returns
        /// false.
        /// </summary>
        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) System.IO.File.Delete(Path);
            else if (System.IO.Directory.Exists(Path)) System.IO.Directory.Delete(Path);
            else return false;
            return true;
        }

        public override string ToString() => Path;
    }

    public class InputStream : Java.Lang.Object
    {
        protected Stream stream;
        public int Read(byte[] buffer)
        {
            int n = stream.Read(buffer, 0, buffer.Length);
            return n == 0 ? -1 : n;
        }
        public void Close() => stream?.Dispose();
    }

    public class FileInputStream : InputStream
    {
        public FileInputStream(File file) { stream = System.IO.File.OpenRead(file.Path); }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string tag;
        Locale(string tag) { this.tag = tag; }
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture.Name.Replace('-', '_'));
        public override string ToString() => tag;
        public string ToLanguageTag() => tag.Length == 0 ? "und" : tag.Replace('_', '-');
    }

    public static class Collections
    {
        public static IList<T> List<T>(IEnumerable<T> items) => items.ToList();
    }
}

namespace Java.Net
{
    public class InetAddress : Java.Lang.Object
    {
        public string HostAddress { get; set; }
    }

    public class InterfaceAddress : Java.Lang.Object
    {
        public InetAddress Address { get; set; }
        public InetAddress Broadcast { get; set; }
    }

    public class NetworkInterface : Java.Lang.Object
    {
        public string Name { get; set; }
        public IList<InterfaceAddress> InterfaceAddresses { get; set; } = new List<InterfaceAddress>();
        /// <summary>
        /// This always yields no interfaces, unlike the device, which lists its real ones.
        /// </summary>
        public static IEnumerable<NetworkInterface> NetworkInterfaces => new NetworkInterface[0];
    }

    public class Proxy : Java.Lang.Object { }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.All)]
    public class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(System.Exception exception) { Exception = exception; }
        public System.Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
        public static void Raise(System.Exception e) => UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs(e));
    }
}

namespace Android.Util
{
    [Flags]
    public enum Base64Flags { Default = 0, NoWrap = 2 }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);
        public static string EncodeToString(byte[] input, Base64Flags flags)
        {
            string text = Convert.ToBase64String(input);
            if (flags.HasFlag(Base64Flags.NoWrap)) return text;
            return string.Join("\n", Enumerable.Range(0, (text.Length + 75) / 76).Select(i => text.Substring(i * 76, Math.Min(76, text.Length - i * 76)))) + "\n";
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}
