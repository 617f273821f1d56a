/*
 * Lists all of the user's decks in a scroll view, one UnitDeckListItemController per deck. It
 * handles choosing the active deck, opening edit, showing unit detail and renaming. Initialize
 * builds the items and jumps to the active deck. It locks scrolling during the slide-in and fades
 * in when animated. Finish stops and locks the scroll and slides out from the top visible index,
 * then clears the slide cells. Tapping an inactive deck makes it active; tapping the active deck
 * calls the edit action with the slot.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UnitDeckSimpleListWindowのコントローラ.
/// </summary>
public class UnitDeckSimpleListWindowController : MonoBehaviour
{
	/// <summary>
	/// 初期設定.
	/// </summary>
	public void Setup(UnitDeckListViewController parentView_, Action<int> editAction_, Action<int, UnitModel> onUnitDetail_)
	{
		// Only the two callbacks are stored; parentView_ is not kept.
		this.editAction = editAction_;
		this.onUnitDetail = onUnitDetail_;
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize(bool animated, Action onCompleted = null)
	{
		// Each Initialize resets the scroll view and the deckItems list and creates one item per
		// deck again.
		this.CreateItems();

		this.mScrollController.GoToIndex(UserManager.Instance.User.Deck.ActiveDeckIndex, false);
		// Scrolling stays locked until the slide-in callback unlocks it.
		this.mScrollController.OnLock();
		mSlideAnimController.Show(UserManager.Instance.User.Deck.ActiveDeckIndex, animated, delegate() 
		{
			this.mScrollController.OffLock();
			if (onCompleted != null) onCompleted();
		});
		
		if (animated)
		{
			// When animated, alpha starts at 0 and then fades in. Otherwise it is set straight to
			// fully visible.
			alphaAnimation.SetAlpha(0);
			alphaAnimation.StartAppear(null);
		}
		else
		{
			alphaAnimation.SetAlpha(1);
		}
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public void Finish(bool animated, Action onCompleted)
	{
		this.mScrollController.Stop();
		this.mScrollController.OnLock();
		// The slide-out starts from the top cell now on screen, not from the active deck.
		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), animated, delegate() 
		{
			this.mScrollController.OffLock();
			this.mSlideAnimController.Clear ();
			if (onCompleted != null) onCompleted();
		});
		
		if (animated)
		{
			alphaAnimation.StartDisappear(null);
		}
	}
	
	/// <summary>
	/// 先頭に移動.
	/// </summary>
	public void TopMessage(bool page)
	{
		this.mScrollController.Top(page, true);
	}
	
	/// <summary>
	/// 末尾に移動.
	/// </summary>
	public void BottomMessage(bool page)
	{
		this.mScrollController.Bottom(page, true);
	}
	
	/// <summary>
	/// リフレッシュ.
	/// </summary>
	public void Refresh(int deckIndex)
	{
		// Every deck item is redrawn.
		for(int i=0; i < this.deckItems.Count; ++i)
		{
			this.deckItems[i].Refresh();
		}
	}
	
	/// <summary>
	/// リフレッシュ.
	/// </summary>
	public void Refresh()
	{
		this.Refresh(UserManager.Instance.User.Deck.ActiveDeckIndex);
		
	}
	
	void Awake()
	{
		this.mScrollController = GetComponentInChildren<UIScrollViewController>();
		this.mSlideAnimController = GetComponent<UISlideAnimController>();
		this.alphaAnimation = GetComponent<AlphaAnimationController>();
	}
	
	private void CreateItems()
	{
		this.mScrollController.Initialize(true);
		this.deckItems.Clear();
		DeckModel deck = UserManager.Instance.User.Deck;
		for(int i=0; i < deck.Decks.GetLength(0); ++i)
		{
			// Copying i into k gives each lambda its own deck index rather than the shared loop
			// variable.
			int k = i;
			GameObject item = GameObject.Instantiate(listItemPrefab) as GameObject;
			UnitDeckListItemController script = item.GetComponent<UnitDeckListItemController>();
			script.Setup(i, (int slot) => OnSelected(k, slot), this.OpenUnitDetail, () => OpenRenameDialog(k));
			item.transform.parent = this.gameObject.transform;
			
			UIScrollCellController scrollCell = item.GetComponent<UIScrollCellController>();
			scrollCell.targetObject = this.gameObject;
			this.mScrollController.AddCell(scrollCell);
			// Items are added in deck order, so deckItems[n] is the item for deck n. OnSelected
			// and OpenRenameDialog rely on that.
			this.deckItems.Add(script);
		}
		
		// The slide animation uses the scroll cells only after all of them have been added.
		this.mSlideAnimController.SetCell(this.mScrollController.CellArray);
	}
	
	
	// イベント
	/// <summary>
	/// セルが選択された時のコールバック.
	/// </summary>
	void RecievedCellMessage(GameObject obj)
	{
		UnitDeckListItemController script = obj.GetComponent<UnitDeckListItemController>();
		// Slot -1 marks a tap on the cell as a whole rather than on a unit.
		OnSelected(script.Index, -1);
	}

	/// <summary>
	/// セルが長押しされた時のコールバック.
	/// </summary>
	void RecievedCellLongMessage(GameObject obj)
	{
	}


	// delegate
	
	private void OnSelected(int index, int slot)
	{
		DeckModel deck = UserManager.Instance.User.Deck;
		// Example: deck 0 is active and deck 2 is tapped. Deck 0's cursor turns off, deck 2
		// becomes active with its cursor on, and the OK sound plays. Tapping deck 2 again calls
		// editAction(slot).
		if (deck.ActiveDeckIndex != index) {
			this.deckItems[deck.ActiveDeckIndex].SetSelected(false);
			deck.ActiveDeckIndex = index;
			this.deckItems[index].SetSelected(true);

			// SE再生.
			SoundManager.Instance.PlayOK();
		}
		else if (this.editAction != null) {
			this.editAction(slot);
		}
	}

	/// <summary>
	/// ユニットの詳細画面を表示する.
	/// </summary>
	private void OpenUnitDetail(int index, UnitModel unitModel)
	{
		if (this.onUnitDetail != null) {
			this.onUnitDetail(index, unitModel);
		}
	}

	/// <summary>
	/// デッキ名を変更する為のダイアログを開く.
	/// </summary>
	private void OpenRenameDialog(int index)
	{
		// SE再生.
		SoundManager.Instance.PlayOK();

		// ダイアログを開く.
		MenuUtility.TryChangeDeckName((string deckName) =>
		{
			DeckModel deck = UserManager.Instance.User.Deck;
			deck.SetDeckName(index, deckName);
			// Only the renamed deck's item is redrawn after the new name is stored.
			this.deckItems[index].Refresh();
		});
	}

	// Serialize変数
	[SerializeField] private GameObject listItemPrefab;
	
	// UI
	private UIScrollViewController				mScrollController;
	private UISlideAnimController				mSlideAnimController;
	private AlphaAnimationController			alphaAnimation;
	private List<UnitDeckListItemController>	deckItems = new List<UnitDeckListItemController>();

	// 変数
	private Action<int>							editAction;
	private Action<int, UnitModel>				onUnitDetail;
}
