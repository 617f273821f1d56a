using System;

/// <summary>
/// What every playable stage has in common: the stage it is drawn on and the music it plays.
/// A dungeon, an area and a battle name their own stage; an id of 0 means the stage is taken
/// from elsewhere (the dungeon, or the mode's fixed stage).
/// </summary>
[Serializable]
public class StageModel
{
	/// <summary>
	/// Stage id. It is also the asset id of the stage's bundle.
	/// </summary>
	public int sId;

	/// <summary>
	/// Number of stages that share one asset bundle; 0 is read as 1.
	/// </summary>
	public int abCnt;

	/// <summary>
	/// Music of the stage's first and second state; 0 means none.
	/// </summary>
	public int bgm;
	public int bgm2;

	public bool HasStageId
	{
		get { return this.sId > 0; }
	}

	public int StageId
	{
		get { return this.sId; }
	}

	public int StageIdDigits
	{
		get { return UnityUtility.GetDigitLength(this.sId); }
	}

	public int AssetBundleCount
	{
		get { return (this.abCnt > 0) ? this.abCnt : 1; }
	}

	/// <summary>
	/// Music of the given state: 0 is bgm, 1 is bgm2, any other state has none.
	/// </summary>
	public int GetBgm(int index)
	{
		switch (index)
		{
		case 0:
			return this.bgm;
		case 1:
			return this.bgm2;
		default:
			return 0;
		}
	}

	public bool HasBgm(int index)
	{
		return this.GetBgm(index) > 0;
	}
}
