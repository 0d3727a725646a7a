// Android host stand-in: application, activities, contexts and intents.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => Android.App.Host.PackageName;
    }
    public class ContextWrapper : Context { }
}

namespace Android.App
{
    public static class Host
    {
        public static string PackageName = "app";
    }
    public class Application : Android.Content.ContextWrapper
    {
        public static Android.Content.Context Context { get; set; }
        public Application() { }
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
    }
    public class Activity : Android.Content.ContextWrapper
    {
        public virtual Android.App.Application Application => Android.App.Application.Context as Android.App.Application;
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        public virtual void Finish() { }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose() { }
    }
}
