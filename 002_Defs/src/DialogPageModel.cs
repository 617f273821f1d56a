// **********************************************************************
// ファイル名      : DialogPageModel.cs
//
// ダイアログページ情報モデル
// **********************************************************************
using System;

/// <summary>
/// ダイアログページ情報モデル
/// </summary>
[Serializable]
public class DialogPageModel
{
	public int type;			//!< ダイアログ種別
	public int position;		//!< ポップアップの位置 0：中央  1：左上  2：右上
	public string title;		//!< タイトル
	public int img;				//!< 画像
	public string description;	//!< 説明
	public DialogPageButtonModel[] buttons;	//!< ボタン
	public string url;			//!< 外部リンク

	/// <summary>
	/// ボタン数
	/// </summary>
	public int ButtonCount
	{
		get
		{
			int count = 0;
			if (buttons != null)
			{
				// Counts buttons only up to the first with action -1, and later buttons are
				// ignored even if valid. For example actions 1, 2, -1, 3 give 2.
				for (int i = 0; i < buttons.Length; ++i)
				{
					// アクションなし
					if (buttons[i].action == -1)
					{
						break;
					}
					++count;
				}
			}
			return count;
		}
	}


	/// <summary>
	/// 画像の有無
	/// </summary>
	public bool HasImage
	{
		get
		{
			// A negative img means no image, and 0 is a valid image.
			return img >= 0;
		}
	}


}
