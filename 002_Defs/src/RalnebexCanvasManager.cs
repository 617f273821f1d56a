/*
 * A Unity component that initializes the TdConsole singleton in Awake, finds two scene objects by
 * name in Start, and on every frame writes the local time and TdConsole's lastFPS into their Text
 * components. Its public handlers each log their own name with Debug.Log and then call into
 * CrashTestManager, TdRequestInfo, TdCheatInfo, TdFileAccess or TdConsole. Update relies on Start
 * having found both objects. The three file handlers share one pattern: only a failure to open or
 * read a file under Application.dataPath leads to a report.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelroRo;

public class RalnebexCanvasManager : MonoBehaviour
{
	/// <summary>
	/// Both stay null until Start finds objects named "DateTime" and "fps". Update dereferences
	/// them on every frame, so a scene without either object makes Update throw.
	/// </summary>
	private GameObject dateText = null;
	private GameObject fpsText = null;

	public void Awake()
	{
		// Awake runs before Start and Update, so TdConsole is initialized before Update reads
		// lastFPS.
		TdConsole.Instance.Initialize();
	}
	// Start is called before the first frame update
	void Start()
	{
		dateText = GameObject.Find("DateTime");
		fpsText = GameObject.Find("fps");
	}

	// Update is called once per frame
	void Update()
	{
		string dt = System.DateTime.Now.ToString();
		dt = "★" + dt;
		dateText.GetComponent<Text>().text = dt;
		// The format pads to two integer digits and one decimal, so 7.46 shows as "07.5".
		fpsText.GetComponent<Text>().text = string.Format("{0:00.0}", TdConsole.Instance.lastFPS);
	}

    public void OnCrashButton()
    {
        Debug.Log("OnCrashButton");
        CrashTestManager.Instance.crash();
    }

    public void OnDiv0Button()
    {
        Debug.Log("OnDiv0Button");
        CrashTestManager.Instance.div0();
    }

    public void OnLeakButton()
    {
        Debug.Log("OnLeakButton");
        CrashTestManager.Instance.leak();
    }
    
    public void OnStackButton()
    {
        Debug.Log("OnStackButton");
        CrashTestManager.Instance.stack();
    }

	public void OnApiButton()
	{
		Debug.Log("OnApiButton");
		TdRequestInfo.Send("/hoge.php", -1);	// send API Error
	}

	public void OnSaveButton()
	{
		Debug.Log("OnSaveButton");
		string data = "hoge";
		string filepath = Application.dataPath + "/hoge.txt";
		string text;
		// If opening or reading throws, TdFileAccess.SendOfSave receives the path, the data string
		// and the exception. A successful read sends nothing.
		FileInfo fi = new FileInfo(filepath);
		try
		{
			using (StreamReader sr = new StreamReader(fi.OpenRead(), Encoding.UTF8))
			{
				text = sr.ReadToEnd();
			}
		}
		catch (Exception e)
		{
			TdFileAccess.SendOfSave(filepath, data, e);
		}
	}

	public void OnLoadButton()
	{
		Debug.Log("OnLoadButton");
		string data = "fuge";
		string filepath = Application.dataPath + "/fuge.txt";
		string text;
		// Same pattern as OnSaveButton, with failures reported through SendOfLoad.
		FileInfo fi = new FileInfo(filepath);
		try
		{
			using (StreamReader sr = new StreamReader(fi.OpenRead(), Encoding.UTF8))
			{
				text = sr.ReadToEnd();
			}
		}
		catch (Exception e)
		{
			TdFileAccess.SendOfLoad(filepath, data, e);
		}
	}

	public void OnDeleteButton()
	{
		Debug.Log("OnDeleteButton");
		string data = "moge";
		string filepath = Application.dataPath + "/moge.txt";
		string text;
		// Same pattern as OnSaveButton, with failures reported through SendOfDelete.
		FileInfo fi = new FileInfo(filepath);
		try
		{
			using (StreamReader sr = new StreamReader(fi.OpenRead(), Encoding.UTF8))
			{
				text = sr.ReadToEnd();
			}
		}
		catch (Exception e)
		{
			TdFileAccess.SendOfDelete(filepath, data, e);
		}
	}

	public void OnCheatButton()
	{
		Debug.Log("OnCheatButton");
		TdCheatInfo.Send("Cheat log");	// send Cheat Error
	}

	public void OnUser1Button()
	{
        Debug.Log("OnUser1Button");
		if(TreasureDataManager.CanSendLog(TreasureDataManager.TdLog.LogInfo) == false){ return; }	// ログが上限に達していた

        // 解析用の任意のログ
        TdConsole.Instance.SendLog("BUTTON:User1", null, null);
		return;
	}

	public void OnUser2Button()
	{
		string option = string.Empty;	// option

		Debug.Log("OnUser2Button");
		if(TreasureDataManager.CanSendLog(TreasureDataManager.TdLog.LogInfo) == false){ return; }	// ログが上限に達していた

		TdConsole.Instance.SendLog("BUTTON:User2", "info data", "info option");
		return;
	}

	public void OnUser3Button()
	{
		string option = string.Empty;				// option
		string info = string.Empty;					// info

		// Builds 1000 numbered blocks, each headed by its index padded to five digits (0 gives
		// "00000", 999 gives "00999"). The non-ASCII text makes the UTF-8 byte count larger than
		// the character count.
		for(int ii=0; ii<1000; ii++){
			info += string.Format("{0:D5}\nthis is dummy binary data\n漢字コードを含んでみる\n", ii);
		}
		byte[] bytes = Encoding.UTF8.GetBytes(info);	// バイナリデータ

		// The bytes are handed to TdConsole before the CanSendLog check, so they are set even when
		// the method returns early.
		TdConsole.Instance.setBinary(bytes);		// ログバイナリ

		Debug.Log("OnUser3Button");
		if(TreasureDataManager.CanSendLog(TreasureDataManager.TdLog.LogInfo) == false){ return; }	// ログが上限に達していた

		// The trace is captured inside this handler and passed to SendLog along with the button
		// tag and the info strings.
		string trace = StackTraceUtility.ExtractStackTrace();
		TdConsole.Instance.Log("User3a Button\noutput log file\nwith ScreenShot\nwith binary", null, null);
		TdConsole.Instance.SendLog("Log", true, true, trace, "BUTTON:User3", "info data", "info option");

		return;
	}

	public void Exit()
	{
		Application.Quit();
	}

	public NetworkReachability netStatus()
	{
		return Application.internetReachability;
	}
}
