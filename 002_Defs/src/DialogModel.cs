// **********************************************************************
// ファイル名      : DialogModel.cs
//
// ダイアログ情報モデル
// **********************************************************************
using System;

/// <summary>
/// A dialog set up on the server (getUserData's dialogs) and shown by DialogManager.ShowDialogModel.
/// </summary>
[Serializable]
public class DialogModel
{
	public int id;
	public int version;			//!< 画像アセットのバージョン
	public int type;			//!< GameUtility.DialogType
	public int seq;				//!< 表示順
	public int display;			//!< 0,1: 履歴保存後は再表示しない
	public string beginAt;		//!< 空なら開始制限なし
	public string endAt;		//!< 空なら終了制限なし
	public DialogPageModel[] pages;

	/// <summary>
	/// Set once the view history is saved for a model that stays in the list.
	/// </summary>
	[NonSerialized]
	public bool hadSaveHistory;

	public DateTime BeginAt { get { return GameUtility.ParseDate(this.beginAt); } }
	public DateTime EndAt { get { return GameUtility.ParseDate(this.endAt); } }

	/// <summary>
	/// True when a page shows an image, which comes from the dialog's asset bundle.
	/// </summary>
	public bool HasAssetBundle()
	{
		if (pages == null)
		{
			return false;
		}
		for (int i = 0; i < pages.Length; ++i)
		{
			if (pages[i] != null && pages[i].HasImage)
			{
				return true;
			}
		}
		return false;
	}
}
