/*
 * Shows the collected-items sub-view with a single back button. An optional content prefab is
 * placed under itemViewRoot in Awake, and it uses the same show and hide handshake as the give-up
 * view.
 */
using System;
using UnityEngine;

public class MenuGetItemViewController : GameMenuView
{
	public GameObject itemViewPrefab;
	public GameObject itemViewRoot;

	private UISlideAnimController slideAnim;
	private GameMenuViewController.GameMenuViewHandler hideCallBack;

	[SerializeField]
	private TextLabel textLabel;

	[System.Serializable]
	class TextLabel
	{
		public tk2dTextMesh title;
		public tk2dTextMesh buttonYes;

		public void Setup()
		{
			
			UnityUtility.SetText(title, StringUtility.Game.Menu.GetItemView.TITLE);
			UnityUtility.SetText(buttonYes, StringUtility.BACK);
		}
	}

	void Awake()
	{
		if(itemViewPrefab != null)
		{
			// itemViewRoot must be assigned whenever itemViewPrefab is set.
			var obj = UnityEngine.Object.Instantiate(itemViewPrefab) as GameObject;
			obj.transform.parent = itemViewRoot.transform;
			obj.transform.localPosition = UnityEngine.Vector3.zero;
		}
	}

	// Use this for initialization
	void Start () 
	{
		textLabel.Setup();
		this.slideAnim = this.gameObject.GetComponent<UISlideAnimController>();
		this.slideAnim.Hide(false, null);
	}

	public override void Show(GameMenuViewController.GameMenuViewHandler m)
	{
		if(slideAnim.Playing || showing)
		{
			return;
		}

		hideCallBack = m;

		slideAnim.Show(true, () => 
			{
				showing = true;
			});
	}

	private void ReceiveMessage(int index)
	{
		Hide(index);
	}

	public override void Hide(int index)
	{
		if(slideAnim.Playing || !showing)
		{
			return;
		}

		// showing is cleared before the handler runs. The index is passed through, and the menu
		// treats 0 as a return to itself.
		slideAnim.Hide(true, () => 
			{
				showing = false;
				if(hideCallBack != null)
				{
					hideCallBack(index);
					hideCallBack = null;
				}
			});
	}
}
