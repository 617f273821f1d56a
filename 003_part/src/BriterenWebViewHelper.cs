/*
 * Opens an app or a web view on Android by calling methods of a custom activity through raw JNI.
 * Each method attaches the thread, reads the activity instance from that class's static field,
 * looks up a void method by name and signature, converts the C# strings to Java strings and
 * invokes it.
 */
using UnityEngine;
using System;

public static class BriterenWebViewHelper {
	/// <summary>
	/// Android向けWebView呼び出し
	/// </summary>
	public static void Show( string url )
    {
        // A thread must be attached to the Java VM before it makes JNI calls.
        AndroidJNI.AttachCurrentThread();

        IntPtr cls_OverrideUnityPlayerActivity = AndroidJNI.FindClass("jp/zenvitia/bm/OverrideUnityPlayerActivity");
        IntPtr fieldPlayerActivity = AndroidJNI.GetStaticFieldID(cls_OverrideUnityPlayerActivity, "unityPlayerActivity" , "Ljp/zenvitia/bm/OverrideUnityPlayerActivity;" );
        IntPtr objPlayer = AndroidJNI.GetStaticObjectField(cls_OverrideUnityPlayerActivity, fieldPlayerActivity);
        IntPtr unityPlayer = AndroidJNI.NewGlobalRef(objPlayer);
        // The signature means one String argument and no return value, so only jargs[0] is set.
        IntPtr methodId = AndroidJNI.GetMethodID(cls_OverrideUnityPlayerActivity, "ShowWebView", "(Ljava/lang/String;)V");
        jvalue[] jargs = new jvalue[2];
        jargs[0].l = AndroidJNI.NewStringUTF(url);   
        AndroidJNI.CallVoidMethod(unityPlayer , methodId , jargs);
    }

	public static void OpenApplication( string pkgName , string scheme , string appStore ) {
        AndroidJNI.AttachCurrentThread();

        IntPtr cls_OverrideUnityPlayerActivity = AndroidJNI.FindClass("jp/zenvitia/bm/OverrideUnityPlayerActivity");
        IntPtr fieldPlayerActivity = AndroidJNI.GetStaticFieldID(cls_OverrideUnityPlayerActivity, "unityPlayerActivity" , "Ljp/zenvitia/bm/OverrideUnityPlayerActivity;" );
        IntPtr objPlayer = AndroidJNI.GetStaticObjectField(cls_OverrideUnityPlayerActivity, fieldPlayerActivity);
        IntPtr unityPlayer = AndroidJNI.NewGlobalRef(objPlayer);
        // This signature takes two Strings, so jargs must hold pkgName first and scheme second.
        IntPtr methodId = AndroidJNI.GetMethodID(cls_OverrideUnityPlayerActivity, "CallApplication", "(Ljava/lang/String;Ljava/lang/String;)V");
        jvalue[] jargs = new jvalue[2];
        jargs[0].l = AndroidJNI.NewStringUTF(pkgName);   
        jargs[1].l = AndroidJNI.NewStringUTF(scheme);   
        AndroidJNI.CallVoidMethod(unityPlayer , methodId , jargs);
        return ;
    }
}
