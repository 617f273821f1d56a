/*
 * Sets up the icon for one login bonus entry. Fixed type codes choose a sprite, and any other code
 * is looked up as a unit master and shown through a child unit cell when there is one. The
 * two-argument Setup also writes a converted count into the number label before choosing the icon.
 */
using UnityEngine;

public class LoginBonusItemController : MonoBehaviour
{
	public GameObject itemObj;
	private tk2dSprite item;
	public GameObject numberObj;
	private tk2dTextMesh number;
	private UnitCellController unit;

	public UnitMasterModel unitMasterModel
	{
		get
		{
			if (this.unit == null)
			{
				return null;
			}

			return this.unit.unitMasterModel;
		}
	}

	void Awake()
	{
		this.item = this.itemObj.GetComponent<tk2dSprite>();
		if (this.numberObj != null)
		{
			this.number = this.numberObj.GetComponent<tk2dTextMesh>();
		}
		// The unit cell is optional, and when it is missing, unknown types fall through to the
		// sprite path.
		this.unit = GetComponentInChildren<UnitCellController>();
	}

	// アイコンのセットアップ
	public void Setup(int type)
	{
		// The scale is reset on every call because type 800 shrinks the sprite.
		this.item.scale = new Vector3(1f, 1f, 1f);

		switch (type)
		{
			case 400:	// ジェム
				this.item.spriteId = this.item.GetSpriteIdByName("mbh_ico18");
				break;
			case 700:	// プレミアムコール
				this.item.spriteId = this.item.GetSpriteIdByName("mbh_ico19");
				break;
			case 800:	// 200G
				this.item.scale = new Vector3(0.9f, 0.9f, 1);
				this.item.spriteId = this.item.GetSpriteIdByName("msh_stone");
				break;
			case 500:	// アンレアジェム
				this.item.spriteId = this.item.GetSpriteIdByName("mbh_ico20");
				break;
			case 900:	// スタミナ
				this.item.spriteId = this.item.GetSpriteIdByName("mes_icon02");
				break;
			case 901: // マルチプレイスタミナ
				this.item.spriteId = this.item.GetSpriteIdByName("mes_icon03");
				break;
			case 902: // マルチプレイ継続ポイント
				this.item.spriteId = this.item.GetSpriteIdByName("mes_icon04");
				break;
			case 10:
				// Type 10 takes its sprite from a different collection than the other types.
				this.item.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), "msp_ico01");
				break;
			default:
			{
				// For a unit, the number and the sprite are hidden and the method returns early;
				// without a unit cell, the sprite is left unchanged and shown.
				if (this.unit != null)
				{
					var master = MasterManager.Instance.GetUnit(type);
					this.unit.SetupMaster(master, 1);
					this.unit.gameObject.SetActive(true);

					if (this.numberObj != null)
					{
						this.numberObj.SetActive(false);
					}
					if (this.itemObj != null)
					{
						this.itemObj.SetActive(false);
					}
					return;
				}
			}
			break;
		}

		if (this.unit != null)
		{
			this.unit.gameObject.SetActive(false);
		}
		if (this.itemObj != null)
		{
			this.itemObj.SetActive(true);
		}
	}

	// アイコンと数のセットアップ
	public void Setup(int type, int num)
	{
		// The count is converted for the type first, and the number label is shown before
		// Setup(type), which hides it again for unit types.
		int count = GameUtility.GetLoginBonusCount(type, num);
		this.number.text = UnityUtility.NumString(count);
		this.number.Commit();
		this.numberObj.SetActive(true);

		Setup(type);
	}
}
