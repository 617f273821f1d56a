/*
 * Gives access to one lazily created TreasureDataManager and decides, through CanSendLog, whether
 * a log category may be sent by testing its bit against the mask TdGameStatus.Instance.TdLog. The
 * other logging classes here call CanSendLog before writing to TdConsole. The manager also has two
 * public events for the outcome of updating the event list; its private handlers log the result
 * with TdUtility and then raise them.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace WelroRo
{
    public class TreasureDataManager
    {
        static TreasureDataManager mInstance = null;

        public enum TdLog:int
        {
            /// <summary>
            /// Each member is one bit of the mask; Console_Info and LogException share bit 0, so
            /// enabling one enables the other.
            /// </summary>
            Console_Info	 = 1 <<0,	// TdConsoleのログ
            LogException	 = 1 <<0,	// TdConsoleのログ
			Request_Info	 = 1 <<1,	// TdHttpのリクエストログ
            Performance		 = 1 <<2,	// TdPerformanceのログ
            FileAccess		 = 1 <<3,	// TdFileAccessのログ
			CheatInfo		 = 1 <<4,	// TdCheatInfoのログ
            LogInfo	 		 = 1 <<5,	// TdConsoleのログ
            IOSNative		 = 1 <<6,	// TdIOSNative
            LogError         =1 <<7,    //エラー吐いた際に、専用ログを生成し、debugのエビデンスに添付する際に使用 
        }

        TreasureDataManager()
        {
        }

        /// <summary>
        /// ログ送信可能かどうか調べる
        /// </summary>
        /// <returns>True:送信可能</returns>
        public static bool CanSendLog(TdLog tl) {
            // A mask of 9 (bits 0 and 3) allows Console_Info, LogException and FileAccess, while
            // CheatInfo (16) gives 0 and is refused.
            if( 0!= (TdGameStatus.Instance.TdLog & (int)tl) ) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <value>The instance.</value>
        public static TreasureDataManager Instance
        {
            get
            {
                // Created on first access; mInstance is never reassigned after that.
                if (mInstance == null)
                {
                    mInstance = new TreasureDataManager();
                }
                return mInstance;
            }
        }

        public void UpdateEvents()
        {
        }

        /// <summary>
        /// nullなデータを削除する
        /// </summary>
        /// <param name="elem"></param>
        private void elementVerify(Dictionary<string, object> elem)
        {
            // 削除対象をリストアップ.
            List<string> keyList = new List<string>(elem.Keys);
            // Keys are copied first because removing from a Dictionary while enumerating its Keys
            // throws InvalidOperationException.
            foreach (string key in keyList)
            {
                // Only entries whose value is null are removed; every other value, including 0,
                // stays.
                if (elem[key] == null)
                {
                    // データがNULLだったら削除する.
                    elem.Remove(key);
                }
            }
        }

        /// <summary>
        /// td送信用メソッド
        /// </summary>
        /// <param name="table_name">送信先テーブル名</param>
        /// <param name="container">送信するデータが格納されたDictionary</param>
        public void Send(string table_name, Dictionary<string, object> container)
        {

        }
        /// <summary>
        /// TreasureDataElement版
        /// </summary>
        public void Send(TreasureDataElement data_element)
        {
        }
        /// <summary>
        /// tdオーディエンスに送信
        /// </summary>
        /// <param name="info">Info.</param>
        public void RalnebexSend(TreasureDataElement info) {
        }
        /// <summary>
        /// オーディエンスイベントリストの更新に成功
        /// </summary>
        private void OnSuccessUpdateEvents()
        {
            TdUtility.Log("-- Success!! update event on td");

            // An event with no subscribers is null, so each raise is guarded.
            if (mOnSuccess != null)
            {
                mOnSuccess();
            }
        }
        /// <summary>
        /// オーディエンスイベントリストの更新に失敗
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="errorMsg"></param>
        private void OnErrorUpdateEvents(string errorCode, string errorMsg)
        {
            TdUtility.Log("-- Failed!! update event. errorCode=" + errorCode + "errorMsg=" + errorMsg);

            if (mOnError != null)
            {
                mOnError(errorCode, errorMsg);
            }
        }

        /// <summary>
        /// オーディエンスイベントの送信に成功
        /// </summary>
        private void OnSuccessAddEvent()
        {
            TdUtility.Log("-- Success!! add event on td.");
        }
        /// <summary>
        /// オーディエンスイベント送信に失敗
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="errorMsg"></param>
        private void OnErrorAddEvent(string errorCode, string errorMsg)
        {
            TdUtility.Log("-- Failed!! add event on td. errorCode=" + errorCode + "errorMsg=" + errorMsg);
        }

        // コールバック設定
        public event Action mOnSuccess;
        public event Action<string, string> mOnError;

        public void AddOnSuccess(Action func)
        {
            // Same as += on the public event; handlers accumulate, each one runs on every raise,
            // and a delegate added twice runs twice.
            mOnSuccess += func;
        }
        public void AddOnError(Action<string, string> func)
        {
            mOnError += func;
        }
    }
}
