/*
 * Sets the dialog's collaboration sprite to "col01" from the collection CommonFactory returns,
 * runs the base dialog start, then labels the yes button with the shared back string.
 */
using UnityEngine;

/// <summary>
/// コラボ確認ダイアログコントローラ.
/// </summary>
public class CollaboDialogController : StandardDialogController {
	
	/// <summary> コラボ画像 </summary>
	public GameObject collaboSprite;
	
	/// <summary> テキストをまとめて管理 </summary>
	[SerializeField]
	TextLabel textLabel = null;
	
	[System.Serializable]
	class TextLabel
	{
		public tk2dTextMesh buttonYes;
		
		public void Setup()
		{
			UnityUtility.SetText(buttonYes, StringUtility.BACK);
		}
	}
	
	protected override void Start()
	{
		// コラボデータ
		tk2dSprite sprite = this.collaboSprite.GetComponent<tk2dSprite>();
		sprite.SetSprite(CommonFactory.Instance.GetCollaboData(), "col01");
		
		base.Start();
		
		this.textLabel.Setup();
	}
}
