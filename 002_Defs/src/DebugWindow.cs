/// @file DebugWindow.cs
/// @date 2018/02/15
///	@brief Debug用ウインドウ

using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;

/// <summary>
/// Unity OnGUIを使用したデバッグウィンドウ
/// </summary>
public class DebugWindow
{
	/// <summary>
	/// These values serve both as GUILayout.Window ids and as the multiplier for each window's
	/// starting position. The button value belongs to the toggle bar, which has no WindowBase of
	/// its own.
	/// </summary>
	public enum WindowId
    {
		time = 1,
		memory,
		device,
		log,
		button,
    }
	/// <summary>
	/// Each subclass fills text, WinFunc draws it, and DebugWindow.OnGUI writes the rect returned
	/// by GUILayout.Window back into pos every pass.
	/// </summary>
	public abstract class WindowBase
    {
		public int id;
		public string title;
		public StringBuilder text;
		public Rect pos;
		public bool enabled;
		
		/// <summary>
		/// Being private, this constructor forces every subclass to supply an id and a title.
		/// </summary>
		private WindowBase() { }
		
		public WindowBase( WindowId _id, string _title  )
        {
			this.text = new StringBuilder();
			this.id = (int)_id;
			this.title = _title;
			// Staggers windows by id with zero size so GUILayout sizes them from content. On a
			// 1000-pixel-high screen, memory (id 2) starts at x 64, y 200 + 200 = 400.
			this.pos.Set(this.id * 32, (Screen.height / 5) + (this.id * (Screen.height / 10)), 0, 0);
		}
		
		public virtual void Update() { }
		
		public virtual void WinFunc( int _id )
        {
			// A left-aligned, non-wrapping box keeps each AppendLine as one visual row. DragWindow
			// with no rect makes the whole window a drag handle.
			GUILayout.Box( this.text.ToString(), new GUIStyle( GUI.skin.box ) { alignment = TextAnchor.UpperLeft, wordWrap = false } );
			GUI.DragWindow();
		}
	}
	
	public class TimeWindow : WindowBase
    {
		public TimeWindow() : base( WindowId.time, "Time" ) { }
		
		public override void Update()
        {
			// Setting Length to zero empties the reused builder before each rebuild.
			this.text.Length = 0;
			// FPS is derived from the last frame: a deltaTime of 0.016 gives 62.5.
			this.text.AppendFormat( "FPS : {0:0.0000}  (Fixed : {1:0.0000})", 1.0f / Time.deltaTime, ( 1.0f / Time.fixedDeltaTime) ).AppendLine();
			this.text.AppendFormat( "Delta : {0:0.0000}  (Scale : {1:0.00})", Time.deltaTime, Time.timeScale ).AppendLine();
			this.text.AppendFormat( "Elapsed Time : {0:0.000} s", Time.realtimeSinceStartup ).AppendLine();
			this.text.AppendFormat( "Frame Count : {0}", Time.frameCount );
		}
	}
	
	public class MemoryWindow : WindowBase
    {
		/// <summary>
		/// Peaks only grow, and they only see samples taken while this window is enabled and the
		/// panel is shown.
		/// </summary>
		public uint memMax;
		public uint monoMax;
		
		public MemoryWindow() : base( WindowId.memory, "Memory" )
        {
			this.memMax = 0;
			this.monoMax = 0;
		}
		
		public override void Update()
        {
			uint memUse = Profiler.GetTotalAllocatedMemory();
			uint monoUse = Profiler.GetMonoUsedSize();
			if( this.memMax < memUse )
            {
				this.memMax = memUse;
			}
			if( this.monoMax < monoUse )
            {
				this.monoMax = monoUse;
			}
			this.text.Length = 0;
			// UNIT_MB turns bytes into megabytes, so 52428800 bytes prints as 50.00.
			this.text.AppendFormat( "Memory : {0:0.00} / {1:0.00}  (Max {2:0.00})", memUse * UNIT_MB, Profiler.GetTotalReservedMemory() * UNIT_MB, memMax * UNIT_MB ).AppendLine();
			this.text.AppendFormat( "Mono : {0:0.00} / {1:0.00}  (Max {2:0.00})", monoUse * UNIT_MB, Profiler.GetMonoHeapSize() * UNIT_MB, monoMax * UNIT_MB );
		}
	}
	
	public class DeviceWindow : WindowBase
    {
		/// <summary>
		/// Device text is built once here, and the base Update leaves it untouched.
		/// </summary>
		public DeviceWindow() : base( WindowId.device, "Device" )
        {
			this.text.AppendFormat( "CPU : {0} ({1})", SystemInfo.processorType, SystemInfo.processorCount ).AppendLine();
			this.text.AppendFormat( "Graphics Device : {0}", SystemInfo.graphicsDeviceName ).AppendLine();
			this.text.AppendFormat( "System Memory : {0} MB", SystemInfo.systemMemorySize ).AppendLine();
			this.text.AppendFormat( "Graphics Memory : {0} MB", SystemInfo.graphicsMemorySize ).AppendLine();
			this.text.AppendFormat( "Device Model : {0}", SystemInfo.deviceModel ).AppendLine();
			this.text.AppendFormat( "Operating System : {0}", SystemInfo.operatingSystem ).AppendLine();
			this.text.AppendFormat( "Vibration : {0}", SystemInfo.supportsVibration ? "Yes" : "No" ).AppendLine();
			this.text.AppendFormat( "Gyroscope : {0}", SystemInfo.supportsGyroscope ? "Yes" : "No" ).AppendLine();
			this.text.AppendFormat( "Location Service : {0}", SystemInfo.supportsLocationService ? "Yes" : "No" );
		}
	}
	
	/// <summary>
	/// ログビュワー
	/// </summary>
	public class LogWindow : WindowBase
    {
		/// <summary>
		/// Together with winSclOffPosY and fontScale, this sets how many log lines fit in the
		/// window.
		/// </summary>
		private const int MAX_LINE = 8;
		private Vector2 scrollPos;
		private int scrollIndex;
		private int scrollMax;
		private bool autoScroll;

		private const int		FONT_DEFSIZE	= 12;
		private int				fontSize		= FONT_DEFSIZE;
		private float			fontScale		= 2f;		//2^x の値を使用すること
		private float			fontScaleCnt	= 1f;
		private float			winSclOffPosY	= 14f;

		/// <summary>
		/// Overrides the base placement to span the full screen width, starting at 20% of the
		/// screen height.
		/// </summary>
		public LogWindow() : base( WindowId.log, "Log" )
		{
			this.autoScroll = false;
			this.pos.Set( 0, (Screen.height * 0.2f), Screen.width, 0 );
		}
		
		public override void Update()
        {
			// Lines shown = (8 + offset) / scale in integer math; the defaults give (8 + 14) / 2 =
			// 11.
			int MaxLine = MAX_LINE + (int)winSclOffPosY;
			MaxLine /= (int)fontScale;
			// This is one more than the highest start index. With 30 logs and 11 lines it is 20,
			// so the start runs from 0 to 19; with fewer logs than lines it is 1.
			this.scrollMax = ((logs.Count < MaxLine) ? 0 : logs.Count - MaxLine) + 1;
			if( this.autoScroll )
            {
				this.scrollIndex = this.scrollMax - 1;
			}
			// Only the lower bound is enforced here; the upper clamp happens in WinFunc, and only
			// in manual mode.
			if( this.scrollIndex < 0 )
            {
				this.scrollIndex = 0;
			}
			this.text.Length = 0;
			for (int i = 0; i < (MaxLine); i++)
			{
				int index = this.scrollIndex + i;
				// Indices past the end leave blank lines, so the text always has exactly MaxLine
				// rows.
				if( index < logs.Count )
                {
					text.Append(logs[index]);
				}
				if( i < (MaxLine) - 1 )
                {
					text.AppendLine();
				}
			}
		}
		
		public override void WinFunc( int _id )
        {
			GUIStyle Logstyle = new GUIStyle(GUI.skin.box) { alignment = TextAnchor.UpperLeft, wordWrap = false };
			GUIContent Logcontent = new GUIContent(this.text.ToString());
			// Measured with the skin's box font before fontSize is changed below. Later sizes
			// multiply this measurement by fontScale.
			Vector2	LogSize = Logstyle.CalcSize(Logcontent);
			GUIStyle hr = new GUIStyle(GUI.skin.horizontalScrollbar);
			GUIStyle vr = new GUIStyle(GUI.skin.verticalScrollbar);
			GUIStyle button		= new GUIStyle(GUI.skin.button)	{ fontSize = 20, fontStyle = FontStyle.Bold };
			GUIStyle buttonBig	= new GUIStyle(GUI.skin.button)	{ fontSize = 30, fontStyle = FontStyle.Bold };

			GUILayout.BeginHorizontal("box");
			GUILayout.Label("FontScale: x" + this.fontScale);
			if (GUILayout.Button("+", buttonBig, GUILayout.Height(40f)))
			{
				this.fontScaleCnt += 1f;
				// Resets the stored height to the measured text height so the next layout starts
				// from that height instead of the previous one.
				pos.height = LogSize.y;
			}
			if (GUILayout.Button("-", buttonBig, GUILayout.Height(40f)))
			{
				this.fontScaleCnt -= 1f;
				if (this.fontScaleCnt < 0f) {this.fontScaleCnt = 0.0f;}
				pos.height = LogSize.y;
			}
			// The counter is at least zero, so the scale is 1, 2, 4 and so on.
			this.fontScale = Mathf.Pow(2,this.fontScaleCnt);
			if (this.fontScale <= 0)this.fontScale = 1;
			  
			// Scale 1 gives 12; scale 2 gives 12*2 + 2*1 = 26.
			this.fontSize = FONT_DEFSIZE * (int)this.fontScale + 2 * ((int)this.fontScale - 1);
			Logstyle.fontSize = this.fontSize;
			GUILayout.EndHorizontal();

			
			if( !this.autoScroll )
            {
				GUILayout.BeginVertical("box");
				GUILayout.BeginHorizontal();
				GUILayout.Label("Scroll Y: " + this.scrollIndex + " / " + (this.scrollMax - 1));
				// Within a GUI event, once one button in the chain reports a click, the rest of
				// the chain is not evaluated, so at most one step applies.
				if (GUILayout.Button("-1", button, GUILayout.Height(40f)))
				{
					this.scrollIndex -= 1;
				}
				else if (GUILayout.Button("-10", button, GUILayout.Height(40f)))
				{
					this.scrollIndex -= 10;
				}
				else if (GUILayout.Button("-100", button, GUILayout.Height(40f)))
				{
					this.scrollIndex -= 100;
				}
				if (GUILayout.Button("+100", button, GUILayout.Height(40f)))
				{
					this.scrollIndex += 100;
				}
				else if (GUILayout.Button("+10", button, GUILayout.Height(40f)))
				{
					this.scrollIndex += 10;
				}
				else if (GUILayout.Button("+1", button, GUILayout.Height(40f)))
				{
					this.scrollIndex += 1;
				}
				if (this.scrollIndex < 0) { this.scrollIndex = 0; }
				// Keeps the start index within 0 to scrollMax - 1 after any step.
				if (this.scrollIndex > this.scrollMax - 1) { this.scrollIndex = (this.scrollMax - 1); }
				GUILayout.EndHorizontal();

				//左右スクロールボタン
				GUILayout.BeginHorizontal();
				GUILayout.Label("Scroll X: ");
				if (GUILayout.Button("<<", buttonBig, GUILayout.Height(40f)))
				{
					this.scrollPos.x = 0f;
				}
				// RepeatButton reports true for as long as it is held, so the view moves 20 pixels
				// per GUI event; only the left edge is limited here.
				if (GUILayout.RepeatButton("<", buttonBig, GUILayout.Height(40f)))
				{
					this.scrollPos.x -= 20f;
					if (this.scrollPos.x < 0f)
					{
						this.scrollPos.x = 0f;
					}
				}
				if (GUILayout.RepeatButton(">", buttonBig, GUILayout.Height(40f)))
				{
					this.scrollPos.x += 20f;
				}
				if (GUILayout.Button(">>", buttonBig, GUILayout.Height(40f)))
				{
					// The scroll view clamps this to the content's right edge when BeginScrollView
					// returns.
					this.scrollPos.x = float.PositiveInfinity;
				}
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
			}

			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Delete All Log Files", GUILayout.Height(40f)))
			{
			}

			GUILayout.FlexibleSpace();
			if (GUILayout.Button("WinScaleUp", GUILayout.Width(100f), GUILayout.Height(40f)))
			{
				// Steps by the current scale so each press adds one visible line. At scale 2, the
				// offset goes from 14 to 16, and the line count goes from 11 to (8 + 16) / 2 = 12.
				this.winSclOffPosY += 1f * this.fontScale;
				pos.height = LogSize.y;
			}
			if (GUILayout.Button("WinScaleDown", GUILayout.Width(100f), GUILayout.Height(40f)))
			{
				this.winSclOffPosY -= 1f * this.fontScale;
				if (this.winSclOffPosY < 0f) { this.winSclOffPosY = 0.0f; };
				pos.height = LogSize.y;
			}

			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();

			//デバグログ本体
			this.scrollPos = GUILayout.BeginScrollView(this.scrollPos, true, false, hr, vr, GUILayout.Width(Screen.width * 0.90f), GUILayout.Height((LogSize.y) * (int)this.fontScale + 32));
			// The label is at least screen-wide, which exceeds the 90% view and so always allows
			// horizontal scrolling.
			GUILayout.Label(Logcontent, Logstyle, GUILayout.Width(Mathf.Max( LogSize.x * this.fontScale,Screen.width)), GUILayout.Height(LogSize.y * (int)this.fontScale));
			GUILayout.EndScrollView();

			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Send Log Server", button, GUILayout.Height(40f)))
			{
				int MaxTextLength = 10240;
				int CountLength = 0;
				string TempText = string.Empty;
				for (int i = 0; i < logs.Count; i++)
				{
					CountLength += logs[i].Length;
					if (CountLength >= MaxTextLength)
					{
						int HitTextNum = (CountLength) - MaxTextLength;
						TempText += logs[i].Substring(0, logs[i].Length - HitTextNum);
						break;
					}
					TempText += (logs[i] + "\n");
				}
			}
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			if ( GUILayout.Button( "Export" ) )
            {
				// Writes every stored log, not just the visible page, one per line. The file name
				// is stamped to the millisecond, so exports made in different milliseconds get
				// separate files.
				string dir = System.IO.Path.Combine( Application.persistentDataPath, "Logs" );
				if( !System.IO.Directory.Exists( dir ) )
                {
					System.IO.Directory.CreateDirectory( dir );
				}
				string path = string.Format
                (
					"{0}{1}log_{2}.txt",
					dir, System.IO.Path.DirectorySeparatorChar,
					DateTime.Now.ToString( "yyyyMMddHHmmssfff" )
				);
				using( System.IO.StreamWriter writer = new System.IO.StreamWriter( path ) )
                {
					for( int i = 0; i < logs.Count; i++ )
                    {
						writer.WriteLine( logs[i] );
					}
				}
			}
			if( GUILayout.Button( "Clear" ) )
            {
				// This clears the static list, which every DebugWindow instance shares.
				logs.Clear();
			}
			// The label names the mode a press switches to. Auto mode hides the manual scroll
			// controls and follows the newest page.
			if( GUILayout.Button( this.autoScroll ? "Free" : "Auto" ) )
            {
				this.autoScroll = !this.autoScroll;
			}
			GUILayout.EndHorizontal();
			
			GUI.DragWindow();
		}
	}
	
	/// <summary>
	/// Multiplying a byte count by this gives megabytes.
	/// </summary>
	private static readonly double UNIT_MB = 1.0 / 1024.0 / 1024.0;
	
	/// <summary>
	/// Gates both Update and OnGUI; while it is false, nothing is tracked or drawn.
	/// </summary>
	public bool isEnable;
	/// <summary>
	/// Flipped only by a touch held for more than five seconds.
	/// </summary>
	private bool isShow;
	private float touchTime;
	private bool isTouch;
	private List<WindowBase> windows = new List<WindowBase>();
	public TimeWindow timeWindow;
	public MemoryWindow memoryWindow;
	public DeviceWindow deviceWindow;
	public LogWindow logWindow;
	private Rect buttonWindowPos = new Rect(8.0f, 100, Screen.width - 16, 0);
	private static readonly string[] LINE_BREAK = { "\r\n", "\n", "\r" };
	/// <summary>
	/// Static, so LogWindow reads the same lines as every DebugWindow instance.
	/// </summary>
	private static List<string> logs = new List<string>();
	
	public DebugWindow()
    {
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
    {
		// Must run before OnGUI, since the windows list starts empty. Its order sets the update,
		// draw and toggle order.
		this.timeWindow = new TimeWindow();
		this.memoryWindow = new MemoryWindow();
		this.deviceWindow = new DeviceWindow();
		this.logWindow = new LogWindow();
		this.windows.Add( this.timeWindow );
		this.windows.Add( this.memoryWindow );
		this.windows.Add( this.deviceWindow );
		this.windows.Add( this.logWindow );
		
		this.timeWindow.enabled = false;
		this.memoryWindow.enabled = false;
		this.deviceWindow.enabled = false;
		// Only the log window starts visible; the others are switched on from the toggle bar.
		this.logWindow.enabled = true;
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	public void Update()
    {
		if( !this.isEnable )
        {
			return;
		}

		isTouch = Input.touchCount > 0;
		if( this.isTouch )
        {
			// Accumulates while any finger stays down. Once the hold exceeds 5 s, visibility flips
			// and the timer restarts, so a continuous hold flips it again after another 5 s.
			// Releasing resets the count.
			this.touchTime += Time.deltaTime;
			if( this.touchTime > 5.0f )
            {
				this.isShow = !this.isShow;
				this.touchTime = 0;
				this.isTouch = false;
			}
		}
		else
        {
			this.touchTime = 0;
		}
	}
	
	/// <summary>
	/// UI操作
	/// </summary>
	public void OnGUI()
    {
		if( !isEnable || !isShow )
        {
			return;
		}

		foreach( WindowBase param in windows )
        {
			if( !param.enabled )
            {
				continue;
			}
			// Window text is rebuilt inside OnGUI, so it refreshes on every GUI event, not once
			// per frame.
			param.Update();
		}

		foreach( WindowBase param in windows )
        {
			if( !param.enabled )
            {
				continue;
			}
			// Storing the returned rect keeps a dragged or resized window where it was left.
			param.pos = GUILayout.Window( param.id, param.pos, param.WinFunc, param.title, GUI.skin.window );
		}

		// Always drawn while the panel is shown, so it remains the way to bring hidden windows
		// back.
		this.buttonWindowPos = GUILayout.Window( (int)WindowId.button, buttonWindowPos,
			( _id ) =>
            {
				GUILayout.BeginHorizontal();
				foreach( WindowBase param in windows )
                {
					param.enabled = GUILayout.Toggle( param.enabled, param.title );
				}
				GUILayout.EndHorizontal();
				GUI.DragWindow();
			}, "Debug",
			GUI.skin.window );
	}
	
	public void HandleLog(string logString, string stackTrace, LogType type)
    {
    }
}
