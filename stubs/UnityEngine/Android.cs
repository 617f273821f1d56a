// Stand-in for the Unity engine (UnityEngine): the Android Java bridge, for a device with Unity's player activity and without the game's own Java plug-ins.
using System;

#pragma warning disable CS8981 // jvalue is the engine's own name

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public struct jvalue
    {
        public IntPtr l;
    }

    /// <summary>
    /// A Java object. The Java classes of the game's own plug-ins are not on this device, so calls on
    /// them find nothing (null, default, no call). Unity's own player class is: its currentActivity
    /// answers the few Android framework calls the code makes (window, decor view and its visible frame,
    /// the status bar's resource, system UI flags, runOnUiThread) for a window the size of Screen.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly System.Collections.Generic.Dictionary<string, object> fields = new System.Collections.Generic.Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }

        internal string ClassName { get; }

        public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }

        public T Call<T>(string methodName, params object[] args)
        {
            object result = null;
            switch (ClassName + "." + methodName)
            {
                case "android.app.Activity.getWindow": result = new AndroidJavaObject("android.view.Window"); break;
                case "android.app.Activity.getResources": result = new AndroidJavaObject("android.content.res.Resources"); break;
                case "android.app.Activity.runOnUiThread": ((AndroidJavaRunnable)args[0])(); break;
                case "android.view.Window.getDecorView": result = new AndroidJavaObject("android.view.View"); break;
                case "android.view.View.getSystemUiVisibility": result = Get<int>("systemUiVisibility"); break;
                case "android.view.View.setSystemUiVisibility": fields["systemUiVisibility"] = args[0]; break;
                case "android.view.View.getWindowVisibleDisplayFrame":
                    var rect = (AndroidJavaObject)args[0];
                    rect.fields["left"] = 0;
                    rect.fields["top"] = 0;
                    rect.fields["right"] = Screen.width;
                    rect.fields["bottom"] = Screen.height;
                    break;
                case "android.graphics.Rect.width": result = Get<int>("right") - Get<int>("left"); break;
                case "android.graphics.Rect.height": result = Get<int>("bottom") - Get<int>("top"); break;
            }
            return result is T t ? t : default(T);
        }

        public T Get<T>(string fieldName) { return fields.TryGetValue(fieldName, out object v) && v is T t ? t : default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }

        public T GetStatic<T>(string fieldName)
        {
            object result = ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? new AndroidJavaObject("android.app.Activity") : null;
            return result is T t ? t : default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>A C# object standing for a Java interface; no Java side calls it here.</summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
        public static int PushLocalFrame(int capacity) { return 0; }
        public static IntPtr PopLocalFrame(IntPtr ptr) { return IntPtr.Zero; }
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID) { return IntPtr.Zero; }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static IntPtr NewGlobalRef(IntPtr obj) { return IntPtr.Zero; }
        public static IntPtr NewStringUTF(string bytes) { return IntPtr.Zero; }
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { }
    }
}
