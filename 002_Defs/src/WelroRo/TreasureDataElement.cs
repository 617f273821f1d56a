/*
 * Collects one log record as a string-keyed dictionary bound to a table name. The constructor
 * fills it at once with device, build and user fields read from TdGameStatus, then with the three
 * meta fields. The values reflect the moment of construction or of the last SetCommonElement call.
 * Callers add their own keys through Elements or a subclass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelroRo
{
    public class TreasureDataElement
    {
        private string mTable = string.Empty;
        protected Dictionary<string, object> elements = new Dictionary<string, object>();

        public TreasureDataElement(string table)
        {
            mTable = table;
            SetCommonElement();
        }

        /// <summary>
        /// 出力先テーブル.
        /// </summary>
        public string TableName
        {
            get
            {
                return mTable;
            }
        }

        /// <summary>
        /// データ.
        /// </summary>
        public Dictionary<string, object> Elements
        {
            get
            {
                // Returns the live dictionary, not a copy, so changes through it alter this
                // record.
                return elements;
            }
        }

        public void Clear()
        {
            // Also removes the common and meta fields; SetCommonElement restores them.
            elements.Clear();
        }

        public void SetCommonElement()
        {
            // Indexer assignment overwrites existing keys, so calling this again refreshes the
            // snapshot instead of throwing on duplicates.
            elements["time_server"] = TdGameStatus.Instance.ServerTime;
            elements["time_terminal"] = TdGameStatus.Instance.LocalTime;
            elements["app_ver"] = TdGameStatus.Instance.AppVer;
            elements["revision"] = TdGameStatus.Instance.BuildDate;
            elements["terminal"] = TdGameStatus.Instance.DeviceModel;
            elements["os"] = TdGameStatus.Instance.OperatingSystem;
            elements["processor"] = TdGameStatus.Instance.Processor;
            elements["graphics_device"] = TdGameStatus.Instance.GraphicsDeviceName;
            elements["system_memory_size"] = TdGameStatus.Instance.SystemMemorySize;
            elements["graphics_memory_size"] = TdGameStatus.Instance.GraphicsMemorySize;
            elements["ab_ver"] = TdGameStatus.Instance.AssetBundleVersion;
            elements["your_id"] = TdGameStatus.Instance.FriendCode;
            elements["user_id"] = TdGameStatus.Instance.UserId;
            elements["server_ver"] = TdGameStatus.Instance.ServerVersion;
            elements["api_ver"] = TdGameStatus.Instance.ApiVersion;
            elements["environment"] = TdGameStatus.Instance.Environment;
            elements["build_level"] = TdGameStatus.Instance.BuildLevel;
            elements["platform"] = TdGameStatus.Instance.Platform;
            // Runs last, so meta values go back to the TdGameStatus ones and anything set earlier
            // through setMeta is dropped.
            initMeta();
        }

        public void setMeta( string meta0=null ,string meta1=null,string meta2=null ) {
            // Only non-null arguments overwrite, so setMeta(null, "x") changes meta1 and leaves
            // meta0 and meta2 as they were.
            if( meta0!=null ) {
                elements["meta0"] = meta0;
            }
            if( meta1!=null ) {
                elements["meta1"] = meta1;
            }
            if( meta2!=null ) {
                elements["meta2"] = meta2;
            }
        }
        public  void initMeta( ) {
            elements["meta0"] = TdGameStatus.Instance.meta0;
            elements["meta1"] = TdGameStatus.Instance.meta1;
            elements["meta2"] = TdGameStatus.Instance.meta2;
        }
    }

}
