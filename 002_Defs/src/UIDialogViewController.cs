/*
 * Base MonoBehaviour for dialogs that grow in and shrink out over 0.2 seconds and turn a press of
 * the Escape key into a click on a back button. Show and Hide only set visibleType and reset the
 * timer. Update then scales the object each frame until Finish runs. When showing, Finish restores
 * the scale captured by Initialize and raises ShowedEvent. When hiding, it zeroes the scale, calls
 * Remove (which destroys the object unless overridden) and raises HidEvent. Initialize must run
 * before the first Show, and both Start and Show call it.
 */
using UnityEngine;

/// <summary>
/// ダイアログUIのベースコントローラクラス
/// 継承して使用
/// </summary>
public class UIDialogViewController : MonoBehaviour
{
	/// <summary>
	/// Every event here passes the dialog itself as source, so one handler can serve several
	/// dialogs.
	/// </summary>
	public delegate void DialogHandlerDelegate(UIDialogViewController source);

	/// <summary>表示完了イベント</summary>
	public event DialogHandlerDelegate ShowedEvent;

	/// <summary>選択イベント</summary>
	public event DialogHandlerDelegate SelectedEvent;

	/// <summary>
	/// Entries are tried in array order when Escape is pressed; null or inactive entries are
	/// skipped.
	/// </summary>
	[SerializeField]
	protected GameObject[] backKeys = null;

	private int selectedIndex;

	/// <summary>選択中のインデックス</summary>
	public int SelectedIndex
	{
		get	{ return selectedIndex; }
		set
		{
			// The event fires on every assignment, even one that repeats the current value.
			selectedIndex = value;

			// 選択イベントの呼び出し
			if( SelectedEvent != null )
			{
				SelectedEvent(this);
			}
		}
	}

	/// <summary>表示切り替えアニメーションの経過時間</summary>
	private float visibleAnimationTimer;
	/// <summary>
	/// Holds the authored scale captured by Initialize; only Finish puts it back, at the end of
	/// showing.
	/// </summary>
	private Vector3 defaultScale = Vector3.one;

	/// <summary>Show/Hideの表示の切り替え</summary>
	private enum VisibleType : int
	{
		none,
		show,
		hide,
	}

	/// <summary>表示切り替えアニメーションの時間</summary>
	private readonly float visibleAnimationTime = 0.2f;

	/// <summary>ダイアログ閉じるイベント</summary>
	public event DialogHandlerDelegate HidEvent;

	/// <summary>Show/Hideの表示の切り替え</summary>
	private VisibleType visibleType;

	private bool _init = false;

	/// <summary>
	/// Set while Escape is held so that a held key triggers only once; the lock flag separately
	/// blocks repeats within 0.3 seconds.
	/// </summary>
	private bool isTouchAndroidReturnKey;
	private bool isAndroidReturnKeyLock = false;

	/// <summary>表示しているか</summary>
	public bool IsShowing { get { return visibleType == VisibleType.show; } }

	/// <summary>非表示中か</summary>
	public bool IsHiding { get { return visibleType == VisibleType.hide; } }

	/// <summary>アニメーション中か</summary>
	public bool IsAnimating { get { return visibleType != VisibleType.none; } }

	public void Dispose()
	{
		ShowedEvent = null;
		SelectedEvent = null;
		HidEvent = null;
	}

	/// <summary>初期スケールを保持して非表示状態にする</summary>
	protected void Initialize()
	{
		if (_init)
		{
			return;
		}

		// The _init guard means the authored scale is read only once. A second call, made after
		// the scale was set to zero, would otherwise store zero and the dialog could not reappear.
		this.defaultScale = base.gameObject.transform.localScale;
		base.gameObject.transform.localScale = Vector3.zero;
		_init = true;
	}

	protected virtual void Start()
	{
		Initialize();
	}

	/// <summary>
	/// AndoridのReturnキーの連続入力を抑制.
	/// </summary>
	private void LockAndroidReturnKey(float unlockTime = 0.3f)
	{
		this.isAndroidReturnKeyLock = true;
		// Invoke finds the method by its name string, so renaming UnLockAndroidReturnKey leaves
		// the lock set for good.
		this.Invoke("UnLockAndroidReturnKey", unlockTime);
	}

	private void UnLockAndroidReturnKey()
	{
		this.isAndroidReturnKeyLock = false;
	}

	protected virtual void Update()
	{
		if(this.visibleType != VisibleType.none)
		{
			this.visibleAnimationTimer += Time.deltaTime;
			if (this.visibleAnimationTimer < this.visibleAnimationTime)
			{
				// Maps elapsed time onto a quarter turn. At 0.1 of 0.2 seconds the angle is 45
				// degrees, so sin and cos are both about 0.707: showing grows from 0 and hiding
				// shrinks from 1.
				float angle = 90.0f * this.visibleAnimationTimer / this.visibleAnimationTime * Mathf.Deg2Rad;
				float s = (this.visibleType == VisibleType.show) ? Mathf.Sin(angle) : Mathf.Cos(angle);
				// x and y run between 0 and 1 rather than toward defaultScale, and z stays 1.
				base.gameObject.transform.localScale = new Vector3(s, s, 1.0f);
			}
			else
			{
				this.Finish();
			}
		}
		// AndroidのReturnキー
		else if(Input.GetKey(KeyCode.Escape))
		{
			// The flag is cleared only in the final else branch, which runs when Escape is up and
			// no animation is playing.
			if (this.isTouchAndroidReturnKey)
			{
				return;
			}
			this.isTouchAndroidReturnKey = true;

			if(this.isAndroidReturnKeyLock)
			{
				return;
			}

			if(this.backKeys == null)
			{
				return;
			}

			if (this.visibleType != VisibleType.none)
			{
				return;
			}

			// Only the first active entry that has a tk2dUIButton on itself or its children is
			// pressed.
			foreach (var btn in this.backKeys)
			{
				if(btn == null || !btn.activeSelf)
				{
					continue;
				}

				var button = btn.GetComponentInChildren<tk2dUIButton>();
				if(button != null)
				{
					button.CallMessage();
					break;
				}
			}
			
			// The lock applies even when no button was found.
			this.LockAndroidReturnKey();
		}
		else
		{
			this.isTouchAndroidReturnKey = false;
		}
	}

	/// <summary>表示切り替えアニメーションの終了</summary>
	private void Finish()
	{
		visibleAnimationTimer = 0;
		if (visibleType == VisibleType.show)
		{
			// アニメーションの終了
			visibleType = VisibleType.none;
			base.gameObject.transform.localScale = this.defaultScale;
			if (this.ShowedEvent != null)
			{
				ShowedEvent(this);
			}
		}
		else
		{
			// 閉じられたイベントの呼出し
			visibleType = VisibleType.none;
			base.gameObject.transform.localScale = Vector3.zero;
			// Unity's Destroy takes effect after the current frame's update, so HidEvent handlers
			// still receive a live object.
			Remove();
			if (this.HidEvent != null)
			{
				HidEvent(this);
			}
		}
	}

	protected virtual void Remove()
	{
		Destroy(base.gameObject);
	}

	/// <summary>ダイアログを表示する</summary>
	public virtual void Show(bool animated = true)
	{
		// Calling Show during a hide switches direction and restarts the timer, so the scale jumps
		// to zero and grows again.
		if (visibleType == VisibleType.show)
		{
			// 表示済み
			return;
		}

		Initialize();
		visibleAnimationTimer = 0;
		visibleType = VisibleType.show;
		if (!animated)
		{
			Finish();
		}
	}

	/// <summary>ダイアログを閉じる</summary>
	public virtual void Hide(bool animated = true)
	{
		if (visibleType == VisibleType.hide)
		{
			// 非表示済み
			return;
		}

		visibleAnimationTimer = 0;
		visibleType = VisibleType.hide;
		if (!animated)
		{
			// With animated false, a hide finishes at once, and the dialog is removed and HidEvent
			// raised inside this call.
			Finish();
		}
	}

	/// <summary>
	/// Routes an index-based selection through SelectedIndex, which also raises SelectedEvent.
	/// </summary>
	public virtual void ReceivedMessage(int index)
	{
		SelectedIndex = index;
	}
}
