/*
 * Base behaviour for a battle-field item. Build stores the master model, owning unit and effect
 * value and hides the object, Show activates it and clears the pause flag, and Hide hands the
 * object to the factory for destruction. Each frame Update syncs the debug label with the debug
 * display setting and asks SetAlpha for half opacity while a unit stands on the item. SetAlpha is
 * empty here and is filled in by subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルシーンのフィールドアイテム.
/// </summary>
public class FieldItemController : MonoBehaviour 
{
	/// <summary>マスタモデル.</summary>
	protected FieldItemMasterModel model;

	/// <summary>デバッグ情報用の文字オブジェクト.</summary>
	[SerializeField] protected tk2dTextMesh debugText;

	/// <summary>乗った状態かどうか.</summary>
	protected bool isOnUnit = false;
	/// <summary>
	/// Write-only; set from outside, and Update reads it every frame to choose alpha 0.5 or 1.
	/// </summary>
	public bool IsOnUnit { set { this.isOnUnit = value; } }
	
	/// <summary>
	/// アイテムを探さなくなるためのフラグ.
	/// </summary>
	protected bool isPause;
	//子供達
	private List<tk2dCustomSprite> sp_child_list = new List<tk2dCustomSprite>(25);
	
	/// <summary>ID.</summary>
	public int Id { get { return this.model.id; } }
	/// <summary>手段.</summary>
	public FieldItemAim Aim { get { return this.model.aim; } }
	/// <summary>ユニットUID.</summary>
	private int unitUid;
	public int UnitUid { get { return this.unitUid; } }
	/// <summary>このフィールドアイテムの効果量.</summary>
	private int val;
	public int Val { get { return this.val; } }
	/// <summary>表示中かどうか.</summary>
	protected bool visible = true;
	
	/// <summary>アイテムを探すルーチンを止める.</summary>
	public virtual void Pause(bool flag)
	{
		this.isPause = flag;
	}
	
	/// <summary>セットアップ.</summary>
	public void Build(FieldItemMasterModel model, bool visible, int unitUid, int val)
	{
		this.model = model;
		this.visible = visible;
		this.unitUid = unitUid;
		this.val = val;
		
		// デバッグ情報.
		if (DebugManager.Instance.EnableGameParts && this.debugText != null)
		{
			// The label shows type, aim, value and term on separate lines; the value shown is the
			// master's value, not the val argument.
			this.debugText.gameObject.SetActive(DebugManager.Instance.IsActive(DebugManager.GameDisp.Invisible));
			UnityUtility.SetText(
				this.debugText, 
				this.model.type.ToString() + "\n" +
				this.model.aim.ToString() + "\n" + 
				this.model.val.ToString() + "\n" +
				this.model.term
				);
		}
		
		// 最初は非表示.
		UnityUtility.Deactive(this.gameObject);
	}
	
	/// <summary>表示する.</summary>
	public virtual void Show(bool animated=false)
	{
		// Show also clears isPause, so a paused item resumes once it is shown again.
		UnityUtility.Active(this.gameObject);
		this.isPause = false;
	}
	
	/// <summary>Update.</summary>
	protected virtual void Update()
	{
		// デバッグ情報の表示切替.
		if (this.debugText != null)
		{
			this.debugText.gameObject.SetActive(DebugManager.Instance.IsActive(DebugManager.GameDisp.Invisible));
		}
		// ユニットが乗っている間は半透明.
		this.SetAlpha(this.isOnUnit ? 0.5f : 1f);
	}
	
	/// <summary>非表示にする.</summary>
	public virtual void Hide(bool animated, Action whenEnd=null)
	{
		// animated and whenEnd are not used here; the object is destroyed through the factory at
		// once and whenEnd is never called.
		GameFactory.Instance.DestroyFieldItem(this.gameObject);
	}
	
	/// <summary>アイテムの情報削除.</summary>
	public void Dispose()
	{
		// After this, Id and Aim throw, since both read the model.
		this.model = null;
	}
	
	/// <summary>不透明度を調整する.</summary>
	protected virtual void SetAlpha(float alpha)
	{
	}

}
