using System.Collections.Generic;

/// <summary>
/// クラッシュレポートの確認用
/// Each call makes the fault that its name says, so the crash reporting can be seen at work.
/// </summary>
public class CrashTestManager
{
	private static CrashTestManager instance;

	/// <summary>leak() で手放さずに持ち続けるメモリ</summary>
	private readonly List<byte[]> leaked = new List<byte[]>();

	private int zero = 0;

	public static CrashTestManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new CrashTestManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// null 参照で落とす
	/// </summary>
	public void crash()
	{
		object obj = null;
		obj.ToString();
	}

	/// <summary>
	/// 0 除算
	/// </summary>
	public int div0()
	{
		return 1 / zero;
	}

	/// <summary>
	/// 1MB ずつ確保して解放しない
	/// </summary>
	public void leak()
	{
		leaked.Add(new byte[1024 * 1024]);
	}

	/// <summary>
	/// スタックオーバーフロー
	/// </summary>
	public int stack()
	{
		return stack() + 1;
	}
}
