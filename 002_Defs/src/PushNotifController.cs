/*
 * Registers the device for Android push messages through a Java plugin. InitGCM gets the plugin
 * singleton, hands it a sender id, a show-notification flag and a callback proxy, then asks it to
 * register. The proxy's method names must match the Java callback interface, because
 * AndroidJavaProxy dispatches Java calls to them by name.
 */
using UnityEngine;

public class PushNotifController
{
    private const string briterenGcmJavaClassName = "jp.zenvitia.briteren.gcm.BRITERENUnityGCM";
    private static string senderId = null;
    private static string registrationId = null;
    private static AndroidJavaObject _plugin;
    public static void InitGCM()
    {
        senderId = "XXXXXXXXXXXXXXXX";
        NotificationCallBack notificationCallBack = new NotificationCallBack();
        using (AndroidJavaClass cls_GOEGCM = new AndroidJavaClass(briterenGcmJavaClassName))
        {
            bool bShowNotification = true;
            _plugin = cls_GOEGCM.CallStatic<AndroidJavaObject>("instance");
            _plugin.Call("initialize", senderId, bShowNotification, notificationCallBack);
            _plugin.Call("registerGCM");
        }
    }
    public class NotificationCallBack : AndroidJavaProxy
    {
        public NotificationCallBack() : base("jp.zenvitia.briteren.gcm.CallbacksToUnity")
        {
        }
        public void OnRegisterPushSucceeded(string regId)
        {
            // Only success writes registrationId; a failure leaves it as it was and drops the
            // message.
            PushNotifController.registrationId = regId;
        }

        public void OnRegisterPushFailed(string msg)
        {
        }
    }
}
