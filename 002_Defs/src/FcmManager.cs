/*
 * Handles Firebase Cloud Messaging tokens through one instance that is created when the class is
 * first used. Init attaches OnTokenReceived to the token event. Each token that arrives is stored
 * in Initializer.DToken, and then the app subscribes to the dist topics and unsubscribes from the
 * matching dev topics. Exceptions from these Firebase calls are caught and are not passed on.
 */
using Firebase.Messaging;
using System;
using UnityEngine;

//! FCM機能を提供する
public class FcmManager
{
    //! シングルトンのインスタンスを保有する
    private static FcmManager _instance = new FcmManager();

    //! シングルトンのインスタンスを取得する
    public static FcmManager Instance { get { return _instance; } }

    //! プライベートコンストラクタ
    private FcmManager()
    {
    }

    //! 初期化処理を行う
    public void Init()
    {
        try {
            FirebaseMessaging.TokenReceived += OnTokenReceived;
        }
        catch (System.Exception)
        {
            //ここでも異常終了しない
        }
    }

    //! ペアとなるトピックの登録と解除処理を行う
    private bool SubscribeAndUnscribePairTopics(string subscribe, string unsubscribe)
    {
        // Both calls are attempted even when the subscribe throws. The result is false if either
        // call throws, but only an unsubscribe failure is logged.
        bool ret = true;
        try
        {
            FirebaseMessaging.Subscribe(subscribe);
        }
        catch (System.Exception)
        {
            ret = false;
        }

        try
        {
            FirebaseMessaging.Unsubscribe(unsubscribe);
        }
        catch (System.Exception e)
        {
            Debug.Log("[FCM] Unsubscribe " + unsubscribe + " exception" + e.ToString());
            ret = false;
        }

        return ret;
    }

    //! トークンが受信されたときの処理を行う
    public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
        string my_dev = "/topics/dev";
        string my_dist = "/topics/dist";
        string f_group = "_undefined";
        // Because f_group is "_a", the second pair subscribes to "/topics/dist_a" and unsubscribes
        // from "/topics/dev_a".
        f_group = "_a"; // イベントに関係なく一律にトピックを設定する
        Initializer.DToken = token.Token;

        // The return values are ignored, so a failed topic call leaves the stored token in place
        // and does not stop the second pair.
        SubscribeAndUnscribePairTopics(my_dist, my_dev);
        SubscribeAndUnscribePairTopics(my_dist + f_group, my_dev + f_group);
    }

    //! メッセージを受信したときの処理を行う
    public void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
    {
    }
}
