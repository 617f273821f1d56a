/*
 * Captures Unity log output into a rolling buffer and, when an error, assert or exception arrives,
 * uploads a report to an S3 bucket using hand-built AWS Signature Version 4 headers. Initialize
 * registers LogHandler, which passes messages to LogEnter; for error types LogEnter waits for the
 * end of the frame, then LogMain builds a TdElementConsole record and S3Send PUTs a JSON "base"
 * object plus optional log, screenshot and binary objects, each under a key from keygen. A failed
 * upload is saved as a retry file in the temporary cache. That directory is capped at 100 such
 * files, and each file dropped is added to a lost counter kept on disk. A later successful upload
 * triggers S3retry, which reports the lost count and resends the saved files. The shared log,
 * screenshot and attach_binary fields are set just before S3Send reads them, and S3Send clears
 * them.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

using MiniJSON;

namespace WelroRo
{
	public class TdConsole : MonoBehaviour
	{
		/// <summary>
		/// One buffered message; report building reads back only Log, not the trace or type.
		/// </summary>
		private class LogElement
		{
			public string Log { get; set; }
			public string StackTrase { get; set; }
			public string Type { get; set; }
		}
		/// <summary>
		/// Static upload settings. host and url are built from S3bucket when the type initializes,
		/// so changing S3bucket later does not change them. region and host also enter the
		/// signature and must match the bucket.
		/// </summary>
		public class awsConfig
		{
			public static string access_key = "YOUR_AWS_ACCESS_KEY";
			public static string secret_key = "YOUR_AWS_SECRET_KEY";

			public static string S3bucket = "sample-datapool";

			public static string host = S3bucket + ".s3.amazonaws.com";
			public static string region = "ap-northeast-1";
			public static string url = "https://"+host+"/";
			public static string tableName = "client_console_info";
		}

		/// <summary>
		/// Log trims the queue to this size, so a report carries at most the last 20 messages.
		/// </summary>
		private const int mMaxElement = 20;
		private static TdConsole instance_ = null;

		private bool send_;
		/// <summary>
		/// Set by the first final error; from then on LogEnter drops everything, so each instance
		/// reports only one such error.
		/// </summary>
		private bool sended_error_ = false;
		/// <summary>
		/// Tracks the subscription so Initialize never subscribes twice and Leave only removes an
		/// existing one.
		/// </summary>
		private bool isHandler = false;

		private Queue<LogElement> LogElements = new Queue<LogElement>();
		int frameCount = 0;
		float pastTime = 0;
		float intervalFPS = 0.5f;	// 計測間隔 秒
		public float lastFPS = 0f;
		/// <summary>
		/// Set by setBinary; the next S3Send uploads it once as the "bin" object and clears it.
		/// </summary>
		byte [] attach_binary = null;
		static readonly DateTime EpochZero =  new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// S3Send uploads this as the "ss" object when it is non-null, then clears it.
		/// </summary>
		byte [] screenshot = null;
		/// <summary>
		/// Joined buffer text. S3Send uploads it as the "log" object unless it equals string.Empty,
		/// then resets it.
		/// </summary>
		string log = null;
		/// <summary>
		/// Count of retry files dropped at the 100-file cap, mirrored on disk through addLostCount.
		/// </summary>
		int sendLostCount = 0;
		/// <summary>
		/// Successful PUTs since the last lost record; Initialize and a successful sendLostS3 reset
		/// it.
		/// </summary>
		int sendSuccessCount = 0;

		/// <summary>
		/// Every 200 response would otherwise start another S3retry while one is already running.
		/// </summary>
		bool onRetry = false;
		/// <summary>
		/// Lazily creates a GameObject named TdConsole that carries this component; Awake then
		/// keeps it across scene loads.
		/// </summary>
		public static TdConsole Instance
		{
			get
			{
				if( instance_ == null )
				{
					GameObject gameobject = new GameObject();

					if( gameobject != null )
					{
						gameobject.name = "TdConsole";
						instance_ = gameobject.AddComponent<TdConsole>();
						if( instance_ == null )
						{
							Destroy( gameobject );
						}
					}
				}

				return instance_;
			}
		}

		private void Awake()
		{
			// Keeps the singleton and its running upload coroutines alive when scenes change.
			DontDestroyOnLoad(this);
			frameCount = 0;
			pastTime   = 0;
			sendLostCount = 0;
		}

		public void OnDestroy()
		{
			// Unsubscribes so Application.logMessageReceived stops calling into a destroyed
			// component.
			Leave();
		}

		/// <summary>
		/// Must run before any messages are captured. Removing before adding leaves exactly one
		/// subscription after repeated calls, and the lost count is reloaded from disk.
		/// </summary>
		public void Initialize()
		{
			if(isHandler)
			{
				Application.logMessageReceived -= LogHandler;
			}
			Application.logMessageReceived += LogHandler;
			isHandler = true;

			sendLostCount = addLostCount(0);
			sendSuccessCount = 0;
		}

		public void Leave()
		{
			if(isHandler)
			{
				Application.logMessageReceived -= LogHandler;
			}
			isHandler = false;
		}

		/// <summary>
		/// Example: 30 frames over 0.51 s gives lastFPS of about 58.8, and pastTime keeps the 0.01
		/// s excess for the next window.
		/// </summary>
		public void Update()
		{
			frameCount++;
			pastTime += Time.deltaTime;

			if (pastTime >= intervalFPS){
				lastFPS = frameCount / pastTime;	// FPSを計測

				frameCount = 0;
				pastTime -= intervalFPS;
			}
		}

		/// <summary>
		/// Exceptions are gated by the Console_Info flag, errors and asserts by LogError. When a
		/// flag is off the message is only buffered, so it can still appear in a later report. All
		/// other types go to LogEnter, which only buffers them.
		/// </summary>
		private void LogHandler(String condition, String stackTrace, LogType type)
		{
			// ログ送信設定確認
			switch (type)
			{
			case LogType.Exception:
				if (!TreasureDataManager.CanSendLog(TreasureDataManager.TdLog.Console_Info))
				{
					Log(condition, stackTrace, type.ToString());
					return;
				}
				break;
			case LogType.Error:
			case LogType.Assert:
				if (!TreasureDataManager.CanSendLog(TreasureDataManager.TdLog.LogError))
				{
					Log(condition, stackTrace, type.ToString());
					return;
				}

				break;
			default:
				break;
			}

			LogEnter (condition, stackTrace, type, true);
		}

		/// <summary>
		/// final is true when called from LogHandler, so an error arriving that way ends all
		/// further reporting.
		/// </summary>
		private void LogEnter(string condition, string stackTrace, LogType type, bool final) 
		{
			if (String.IsNullOrEmpty (condition)) {
				condition = "Null Condition!!!";
			}

			if (condition.Contains ("Stale touch detected!")) {
				return;
			}

            if(sended_error_)
            {
                return;
            }

			// When Unity gives no trace, the current call stack with file information is captured
			// instead.
			if (String.IsNullOrEmpty (stackTrace)) {
				var trace = new System.Diagnostics.StackTrace (true);
				stackTrace = trace.ToString ();
			}

			Log (condition, stackTrace, type.ToString ());

			// Only these three types start an upload; the message is already buffered, so it is
			// part of its own report.
			if (type == LogType.Exception || type == LogType.Error || type == LogType.Assert) {
				if (final) {
					sended_error_ = true;
				}
				StartCoroutine (EndOfFrame (condition, stackTrace, type.ToString ()));
			}
		}

		private IEnumerator EndOfFrame(String condition, String stackTrace, String type)
		{
			// この命令を使用すると、すべてのカメラとGUIがレンダリングされた後、フレームスクリプトの最後で実行されます。
			yield return new WaitForEndOfFrame();
			LogMain(condition, stackTrace, type);
		}

		/// <summary>
		/// The joined buffer includes the triggering message. condition goes into Add's condition
		/// slot, and the result is uploaded through S3Send.
		/// </summary>
		private void LogMain(String condition, String stackTrace, String type)
		{
			log = string.Empty;
			var buldlog = new StringBuilder();
			foreach (var logE in LogElements) {
				buldlog.Append (logE.Log);
				buldlog.Append ("\n");
			}
			log = buldlog.ToString ();

			long serverTime = TdGameStatus.Instance.ServerTime;
			long localTime = TdGameStatus.Instance.LocalTime;
			var element = new TdElementConsole();
			long o_code = element.Add(type, stackTrace, log, condition, serverTime, localTime);

			screenshot = null;
			S3Send(o_code, element);
		}

		/// <summary>
		/// ReadPixels copies from the active render target, so this has to run after rendering, for
		/// example after WaitForEndOfFrame.
		/// </summary>
		private byte [] GetScreenShot()
		{
			int captureWidth = TdGameStatus.Instance.ScreenWidth;
			int captureHeight = TdGameStatus.Instance.ScreenHeight;

			Texture2D texture = new Texture2D(captureWidth, captureHeight);
			texture.ReadPixels(new Rect(0, 0, captureWidth, captureHeight), 0, 0);
			texture.Apply();
			byte [] imgbinary = texture.EncodeToJPG();
			return imgbinary;
		}

	    private void OnDialogClose(bool yes)
		{
			send_ = false;
		}

		/// <summary>
		/// Cloning keeps later changes by the caller out of the pending upload; null data throws.
		/// </summary>
		public void setBinary(byte [] data){
			attach_binary = (byte [])data.Clone();
		}
		/// <summary>
		/// Example: the 21st message makes the count 21, so the oldest message is dequeued and 20
		/// remain.
		/// </summary>
		public void Log(string message, string stackTrace = null, string type = null)
		{
			LogElement lemnet = new LogElement ();
			lemnet.Log = message;
			lemnet.StackTrase = stackTrace;
			lemnet.Type = type;
			LogElements.Enqueue (lemnet);

			if (LogElements.Count > mMaxElement) {
				LogElements.Dequeue ();
			}
		}

		/// <summary>
		/// The buffered log is included only when reqLog is true. A null type becomes "Log", and a
		/// "Log" send is dropped while LogInfo sending is off. "SendLog" fills Add's condition
		/// slot.
		/// </summary>
		private void SendLogMain(string type, bool reqSS, bool reqLog, string stackTrace, string meta0 = null, string meta1 = null, string meta2 = null)
		{
			string logPath = "SendLog";
			log = string.Empty;
			if (reqLog) {
				var buldlog = new StringBuilder ();
				foreach (var logE in LogElements) {
					buldlog.Append (logE.Log);
					buldlog.Append ("\n");
				}
				log = buldlog.ToString ();
			}

			if(type == null){
				type = "Log";
			}

			if (type == "Log" && !TreasureDataManager.CanSendLog (TreasureDataManager.TdLog.LogInfo))
			{
				return;
			}

			long serverTime = TdGameStatus.Instance.ServerTime;
			long localTime = TdGameStatus.Instance.LocalTime;
			var element = new TdElementConsole();

			element.Elements ["meta0"] = meta0;
			element.Elements ["meta1"] = meta1;
			element.Elements ["meta2"] = meta2;

			if (stackTrace == null) {
				// Collects every match from "Exception" to the end of its line in the buffered
				// log; a line "NullReferenceException: x" adds "Exception: x" plus its newline.
				// With reqLog false the log is empty, so only the header remains.
				if (meta0 == "CrashReport") {
					stackTrace = "Native Crash Report\n";
					for (Match m = Regex.Match(log, @"Exception.*\n" ); m.Success; m=m.NextMatch()) {
						stackTrace += m.Value;
					}
				} else {
					stackTrace = "none";
				}
			}

			long o_code = element.Add (type, stackTrace, log, logPath, serverTime, localTime);

			screenshot = null;
			S3Send (o_code, element);
		}

		IEnumerator SendLogFrameEnd(string type, bool reqSS, bool reqLog, string stackTrace, string meta0, string meta1, string meta2)
		{
			yield return new WaitForEndOfFrame ();
			SendLogMain (type, reqSS, reqLog, stackTrace, meta0, meta1, meta2);
		}

		/// <summary>
		/// With reqSS the send is deferred to the end of the frame; otherwise it happens
		/// immediately.
		/// </summary>
		public void SendLog(string type, bool reqSS, bool reqLog, string stackTrace = null, string meta0 = null, string meta1 = null, string meta2 = null)
		{
			if (reqSS) {
				StartCoroutine (SendLogFrameEnd (type, reqSS, reqLog, stackTrace, meta0, meta1, meta2));
			}else {
				SendLogMain (type, reqSS, reqLog, stackTrace, meta0, meta1, meta2);
			}
		}		
		/// <summary>
		/// Sends only the meta values, with no buffered log; SendLogMain checks the same LogInfo
		/// flag again for type "Log".
		/// </summary>
		public void SendLog(string meta0, string meta1 = null, string meta2 = null)
		{
			if(!TreasureDataManager.CanSendLog(TreasureDataManager.TdLog.LogInfo))
			{
				return;
			}

			SendLogMain ("Log", false, false, null, meta0, meta1, meta2);
		}

		/// <summary>
		/// A delta of 0 reads the stored count, a negative delta deletes the file and resets the
		/// count, and a positive delta adds to the count and writes it back.
		/// </summary>
		private int addLostCount(int delta)
		{
			string path= Application.temporaryCachePath + "lostCount.bin";
			if( delta == 0)
			{
				try
				{
					StreamReader sr = new StreamReader(path);
					string slost =sr.ReadToEnd();
					sr.Close();
					// The newline written by WriteLine is accepted because int.Parse allows
					// surrounding whitespace.
					sendLostCount = int.Parse(slost);
					Debug.LogFormat("read lostlog {0}", sendLostCount);
					return sendLostCount;
				}catch(System.Exception){}
				// A missing or unparsable file yields 0 without changing the field.
				return 0;
			}
			if(delta < 0)
			{
				System.IO.File.Delete(path);
				sendLostCount = 0;
				return 0;
			}
			sendLostCount+= delta;
			using (StreamWriter sw = new StreamWriter(path))
			{
				sw.WriteLine (sendLostCount);
				sw.Close ();
			}
			return sendLostCount;
		}

		private string [] getRetryFiles()
		{
			string path = Application.temporaryCachePath;
			return System.IO.Directory.GetFiles(path, "ralnebex*.txt");
		}

		// S3書き込みリトライ用バイナリを保存
		private void writeRetryFile(string txt)
		{
			string [] filelist = getRetryFiles();

			int filecount = filelist.Length;
			int indx = 0;
			// Deletes from the front of the listing until 99 files remain, counting each deletion
			// as lost. Example: 102 files lose 3 and raise the lost count by 3; the new file makes
			// 100.
			while(filecount >=100)
			{
				System.IO.File.Delete(filelist[indx++]);
				filecount--;
				addLostCount(1);
			}
			string path = "";
			// Files are named by milliseconds since 1970, written in hex.
			long stamp = (long)(DateTime.UtcNow - EpochZero).TotalMilliseconds;
            path = string.Format("{0}/ralnebex{1:X}.txt", Application.temporaryCachePath, stamp);
			StreamWriter sr = new StreamWriter(path);
			sr.Write(txt);
			sr.Flush();
			sr.Close();
		}

		//-------------------------------------------------------

		// TD互換のアクセス
		public void S3Init()
		{
		}

		/// <summary>
		/// Builds "/product/tablename/rel/ocode_bcode_time/fname" and prefixes it with the first
		/// four hex digits of its MD5. The key therefore starts without a slash, and putS3 appends
		/// it directly to url.
		/// </summary>
		public string keygen(TdElementConsole info, string fname)
		{
			MD5 md5 = MD5.Create();

			string type = "rel";
			string s = string.Format("/{0}/{1}/{2}/{3}_{4}_{5}/{6}",
							info.Elements["product"], info.Elements["tablename"], type, 
							info.Elements["ocode"], info.Elements["bcode"], info.Elements["time"], 
							fname);
			string pre = HexEncode(md5.ComputeHash(ToBytes(s)));
			s = pre.Substring(0, 4) + s;
			return s;
		}
			
		/// <summary>
		/// The base JSON object is always sent. The optional parts get keys that differ only in
		/// fname, because keygen reads the same fields for each. Each PUT runs in its own
		/// coroutine, so they may finish in any order.
		/// </summary>
		public void S3Send(long ocode, TdElementConsole info)
		{
			int seconds = (int)(DateTime.UtcNow - EpochZero).TotalSeconds;
			info.Elements["time"] = seconds;
            info.Elements["product"] = "0r3dpawv";
			info.Elements["tablename"] = TdConsole.awsConfig.tableName;
			info.Elements["datamode"] = "base";
			// These 0/1 flags record which companion objects this same call uploads.
			info.Elements["log_file"] = (log == string.Empty)? 0 : 1;
			info.Elements["image_file"] = (screenshot == null)? 0 : 1;
			info.Elements["bin_file"] = (attach_binary == null)? 0 : 1;

			string s = MiniJSON.Json.Serialize(info.Elements) + "\n";
			sendS3(keygen(info, "base"), s);

			if (log != string.Empty) {
				sendS3(keygen(info, "log"), log);
				log = string.Empty;
			}

			if (screenshot != null) {
				sendS3(keygen(info, "ss"), screenshot);
				screenshot = null;
			}

			if (attach_binary != null) {
				sendS3(keygen(info, "bin"), attach_binary);
				attach_binary = null;
			}
		}

		public void sendS3(string path, byte[] output)
		{
			StartCoroutine( putS3(path, output) );
		}
		public void sendS3(string path, string output)
		{
			StartCoroutine( putS3(path, System.Text.Encoding.UTF8.GetBytes(output) ));
		}
		/// <summary>
		/// Headers are signed before the request is built. On 200, any saved files are retried
		/// first, unless a retry pass is already running, and only then is the success counted.
		/// </summary>
		private IEnumerator putS3(string path, byte[] payload)
		{
			Dictionary<string, string> headers = makeS3Headers(path, payload);
			using (UnityWebRequest request = new UnityWebRequest(awsConfig.url + path, "PUT"))
			{
				request.uploadHandler = new UploadHandlerRaw(payload);
				request.downloadHandler = new DownloadHandlerBuffer();
				foreach(var pair in headers){
					request.SetRequestHeader(pair.Key, pair.Value);
				}
				yield return request.Send();
				long Result=	 request.responseCode;
				if (request.responseCode == 200) {
					if(!onRetry && getRetryFiles().Length > 0){
						yield return S3retry();
					}
					sendSuccessCount++;
				} else {
					// Response details are logged only for codes of 300 or more, but any code
					// other than 200 saves the payload for retry, including codes such as 204.
					if(request.responseCode >= 300){
						Debug.Log ("Status Code: " + request.responseCode);
						Debug.LogWarning("Error: " + request.error);
						foreach(var pair in request.GetResponseHeaders()){
							Debug.LogFormat("{0}[{1}]", pair.Key, pair.Value);
						}
						Debug.Log (request.downloadHandler.text);
					}
					S3WriteRetryFile(path, payload);
				}
			}
		}

		/// <summary>
		/// Returns null when the file cannot be opened, for example if it was deleted between
		/// listing and opening.
		/// </summary>
		private FileStream S3readOpen(string name)
		{
			FileStream tr;
			try{
				tr = new FileStream(name, FileMode.Open);
			}catch(System.Exception){
				return null;

			}
			return tr;
		}

		/// <summary>
		/// Sends the lost record first, then resends each saved file. A file is deleted only on
		/// 200, so failed resends stay on disk for the next pass.
		/// </summary>
		private IEnumerator S3retry()
		{
			onRetry = true;
			yield return sendLostS3();
			string [] filelist = getRetryFiles();
			foreach(string name in filelist){
				FileStream tr = S3readOpen(name);
				if(tr == null){
					continue;
				}
		
				// flen drops once per byte read, newline included, so afterwards it equals the
				// payload length. Example: "ab\nXYZ" (6 bytes) leaves 3. With no newline, reading
				// reaches the end and flen becomes -1, so the file is skipped.
				long flen = tr.Length;
				string path = string.Empty;
				while(true){
					flen--;
					int ch = tr.ReadByte();
					if(ch < 0){
						break;
					}
					if(ch != '\n'){
						path += (char) ch;
					}else{
						break;
					}
				}
				if(flen < 0){
					tr.Close();
					continue;
				}
				byte [] payload = new byte[flen];
				tr.Read(payload, 0, (int)flen);
				tr.Close();
				using (UnityWebRequest request = new UnityWebRequest(awsConfig.url + path, "PUT"))
				{
					Dictionary<string, string> headers = makeS3Headers(path, payload);
					request.uploadHandler = new UploadHandlerRaw(payload);
					request.downloadHandler = new DownloadHandlerBuffer();
					foreach(var pair in headers){
						request.SetRequestHeader(pair.Key, pair.Value);
					}

					yield return request.Send();
					if(request.responseCode == 200){
						//成功したら破棄
						System.IO.File.Delete(name);
					}
				}
			}
			onRetry = false;
		}

		// S3書き込みリトライ用バイナリを保存
		private void S3WriteRetryFile(string path, byte [] payload)
		{
			string [] filelist = getRetryFiles();
			int filecount = filelist.Length;
			int indx = 0;
			while(filecount >=100)
			{
				System.IO.File.Delete(filelist[indx++]);
				filecount--;
				addLostCount(1);
			}
			string savepath = "";
			long stamp = (long)(DateTime.UtcNow - EpochZero).TotalMilliseconds;
            savepath = string.Format("{0}/ralnebex{1:X}.txt", Application.temporaryCachePath, stamp);
			// Bumping the stamp gives two failures within the same millisecond separate files.
			while(System.IO.File.Exists(savepath))
			{
				stamp++;
				savepath = string.Format("{0}/ralnebex{1:X}.txt", Application.temporaryCachePath, stamp);
			}
			Debug.LogFormat("save retry file {0} path[{1}]", savepath, path);
			FileStream s = new FileStream(savepath, FileMode.Create);
			// keygen keys are ASCII, so path.Length equals the UTF-8 byte count.
			s.Write(System.Text.Encoding.UTF8.GetBytes(path.ToCharArray()), 0, path.Length);
			s.WriteByte((byte)'\n');
			s.Write(payload, 0, payload.Length);
			s.Flush();
			s.Close();
		}

		/// <summary>
		/// Does nothing when the count is 0. Otherwise it PUTs a "lost" record to client_lost_data;
		/// Add gets a null trace, so bcode stays 0. On 200 the counter file is deleted; on failure
		/// the count waits for the next pass.
		/// </summary>
		private IEnumerator sendLostS3()
		{
			if(sendLostCount == 0){
				yield break;
			}
			int nowutc = 0;
			int seconds = (int)(DateTime.UtcNow - EpochZero).TotalSeconds;
			nowutc = seconds;
			var info = new TdElementConsole();
			var OCode = info.Add("Log", null, null, null, seconds, nowutc);
			info.Elements["datamode"] = "lost";
			info.Elements["time"] = seconds;
            info.Elements["product"] = "0r3dpawv";
			info.Elements["tablename"] = "client_lost_data";
			info.Elements["log_file"] = 0;
			info.Elements["image_file"] = 0;
			info.Elements["bin_file"] = 0;
			info.Elements["meta0"] = "lostRecored";
			info.Elements["lostCount"] = sendLostCount;

			byte [] payload = System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(info.Elements) + "\n");
			var path = keygen(info, "lost");

			Dictionary<string, string> headers = makeS3Headers(path, payload);
			using (UnityWebRequest request = new UnityWebRequest(awsConfig.url + path, "PUT"))
			{
				request.uploadHandler = new UploadHandlerRaw(payload);
				request.downloadHandler = new DownloadHandlerBuffer();
				foreach(var pair in headers){
					request.SetRequestHeader(pair.Key, pair.Value);
				}
				Debug.LogFormat("send exec {0}bytes to {1}", payload.Length, path);
				yield return request.Send();
				long Result =	 request.responseCode;
				if (request.responseCode == 200) {
					Debug.LogFormat("send lost record {0}/{1}", sendLostCount, sendSuccessCount);
					addLostCount(-1);
					sendSuccessCount = 0;
				}
			}
		}


		//-------------------------
		//AWS
		private static byte[] HmacSHA256(String data, byte[] key) {
			// Used by getSignatureKey for each step of the key chain.
			string algorithm = "HmacSHA256";
			KeyedHashAlgorithm kha = KeyedHashAlgorithm.Create(algorithm);
			kha.Key = key;

			return kha.ComputeHash(Encoding.UTF8.GetBytes(data));
		}

		/// <summary>
		/// SigV4 key chain: "AWS4" plus the secret, then HMAC over the date, region, service and
		/// "aws4_request" in turn.
		/// </summary>
		private static byte[] getSignatureKey(string key, string dateStamp, string regionName, string serviceName) {
			byte[] kSecret = Encoding.UTF8.GetBytes(("AWS4" + key).ToCharArray());
			byte[] kDate = HmacSHA256(dateStamp, kSecret);
			byte[] kRegion = HmacSHA256(regionName, kDate);
			byte[] kService = HmacSHA256(serviceName, kRegion);
			byte[] kSigning = HmacSHA256("aws4_request", kService);

			return kSigning;
		}

		/// <summary>
		/// Signs a single-chunk PUT. The key goes into the canonical URI unencoded, so it must
		/// consist only of characters that need no encoding.
		/// </summary>
		public Dictionary<string,string>makeS3Headers(string path, byte [] payload){
			string method = "PUT";
			string service = "s3";
			DateTime date = DateTime.UtcNow;
			// Both stamps come from one DateTime read, so the date in the credential scope always
			// matches the date in x-amz-date.
			string amzdate = date.ToString("yyyyMMddTHHmmssZ");
			string datestamp = date.ToString("yyyyMMdd");

			string file_name = "/" + path;
			string canonical_querystring = "";
			string payload_hash = HexEncode(Hash(payload));

			// Lowercase, sorted and newline-terminated; signed_headers lists the same names in the
			// same order. Host is not set as a header, so the request URL's host must equal
			// awsConfig.host.
			string canonical_headers = "host:" + awsConfig.host + '\n' +
									   "x-amz-content-sha256:" + payload_hash + '\n' +
									   "x-amz-date:" + amzdate + '\n';
			string signed_headers = "host;x-amz-content-sha256;x-amz-date";
	
			// The terminating newline of canonical_headers plus the one added here form the blank
			// line the format requires.
			string canonical_request = method + '\n' +
									   file_name + '\n' + 
									   canonical_querystring + '\n' + 
									   canonical_headers + '\n' + 
									   signed_headers + '\n' + 
									   payload_hash;
	
			string algorithm = "AWS4-HMAC-SHA256";
			string credential_scope = datestamp + "/" + awsConfig.region + "/" + 
									   service + "/" + "aws4_request";
			string string_to_sign = algorithm + '\n' +
									   amzdate + '\n' + 
									   credential_scope + '\n' + 
									   HexEncode(Hash(ToBytes(canonical_request)));

			byte[] signingKey = getSignatureKey(awsConfig.secret_key, datestamp, awsConfig.region, service);
			string signature =HexEncode(HmacSha256(string_to_sign, signingKey));

			string authorization_header = algorithm + " " +
									   "Credential=" + awsConfig.access_key + '/' + credential_scope + ", " +
									   "SignedHeaders=" + signed_headers + ", " +
									   "Signature=" + signature;

			Dictionary<string,string> ret = new Dictionary<string,string>{
				{ "x-amz-content-sha256", payload_hash},
				{ "x-amz-date", amzdate},
				{ "Authorization", authorization_header},
			};
			return ret;
		}
		/// <summary>
		///   The RFC 3986 compliant URI encoding function is required.
		///   Also, Tilde (~) and underscore (_) characters are treated specially.
		/// </summary>
		public static string UriEncode(string strInput, bool encodeSlash){
			// URI  Encode
			char[] charArr = strInput.ToCharArray();
			// Letters, digits and _-~. are kept. Other characters become % and two uppercase hex
			// digits, so a space gives %20. Convert.ToByte throws for characters above 255.
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < charArr.Length; i++)
			{
				char ch = charArr[i];
				if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')
					|| ch == '_' || ch == '-' || ch == '~' || ch == '.')
				{
					builder.Append(ch);
				}
				else if (ch == '/')
				{
					// A slash is kept unless encodeSlash is set, for encoding object key paths.
					builder.Append(encodeSlash ? "%2F" : ch.ToString());
				}
				else
				{
					builder.Append("%" + Convert.ToByte(ch).ToString("x2").ToUpper());
				}
			}
			return builder.ToString();
		}


		//////////////////////////////////////////////////////////////////////////////
		//
		// Signing AWS Requests with V4 Signing 
		//
		private static byte[] ToBytes(string str)
		{
			return Encoding.UTF8.GetBytes(str.ToCharArray()); 
		}

		private static string HexEncode(byte[] bytes)
		{
			// BitConverter gives "3F-A1"; this turns it into "3fa1", the lowercase hex SigV4
			// expects.
			return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
		}

		private static byte[] Hash(byte[] bytes)
		{
			return SHA256.Create().ComputeHash(bytes); 
		}

		private static byte[] HmacSha256(string data, byte[] key)
		{
			return new HMACSHA256(key).ComputeHash(ToBytes(data)); 
		}
	} // end class TdConsole
}
