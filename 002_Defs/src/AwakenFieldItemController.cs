/*
 * Field item for the awaken aims: it reuses the base show, pause and fade logic and adds an icon
 * whose sprite name is chosen from the item's aim and the side it belongs to. Stand must be set
 * before Show, since Show reads it to pick the sprite.
 */
using UnityEngine;

/// <summary>
/// バトルシーンの覚醒フィールドアイテム.
/// </summary>
public class AwakenFieldItemController : FieldItemController
{
	/// <summary>アイコンオブジェクト.</summary>
	public GameObject iconObj;
	/// <summary>アイコンスプライト.</summary>
	protected tk2dSprite icon;

	/// <summary>
	/// バトルキャラの陣営.
	/// 0:味方、1:敵
	/// </summary>
	private int stand;
	public int Stand { get { return this.stand; } set { this.stand = value; } }
	
	/// <summary>Mono初期化.</summary>
	protected virtual void Awake()
	{
		// icon stays null when no icon object is assigned, and SetSprite then does nothing.
		if (this.iconObj != null)
		{
			this.icon = this.iconObj.GetComponent<tk2dSprite>();
		}
	}
	
	/// <summary>フィールドアイテムのスプライトをセットする.</summary>
	public virtual void SetSprite(FieldItemAim aim, int stand)
	{
		if (this.icon == null)
			return;
		
		// Aims other than these five leave the current sprite unchanged.
		switch(aim)
		{
		case FieldItemAim.AwkAtk:
			// Stand 0 picks the first name of each pair; any other value picks the second.
			this.icon.SetSprite((stand == 0) ? "awk_item_p01" : "awk_item_e01");
			break;
		case FieldItemAim.AwkShield:
			this.icon.SetSprite((stand == 0) ? "awk_item_p02" : "awk_item_e02");
			break;
		case FieldItemAim.AwkRecovery:
			this.icon.SetSprite((stand == 0) ? "awk_item_p03" : "awk_item_e03");
			break;
		case FieldItemAim.AwkSkillTurn:
			this.icon.SetSprite((stand == 0) ? "awk_item_p04" : "awk_item_e04");
			break;
		case FieldItemAim.AwkStun:
			this.icon.SetSprite((stand == 0) ? "awk_item_p05" : "awk_item_e05");
			break;
		default:
			break;
		}
	}
	
	/// <summary>表示.</summary>
	public override void Show(bool animated = false)
	{
		// The animated flag is not passed on; the base Show always gets false.
		base.Show(false);
		
		this.SetSprite(this.Aim, this.stand);
	}

	/// <summary>不透明度を調整する.</summary>
	protected override void SetAlpha(float alpha)
	{
		// Writes only when alpha changes, so the per-frame call from Update does not reassign the
		// color every frame; the tint is reset to white.
		if (this.icon.color.a != alpha)
		{
			this.icon.color = new Color(1f, 1f, 1f, alpha);
		}
	}

}
