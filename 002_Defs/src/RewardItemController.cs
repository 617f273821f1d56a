/*
 * Shows one reward icon: either an item sprite with a count label, or a unit cell when the reward
 * is a monster. Awake caches the sprite, the optional text mesh and a child UnitCellController, so
 * every Setup overload must run after Awake. The int overload maps numeric type codes straight to
 * sprite names and treats unmatched codes as unit ids. The RewardModel and PurchaseBonusData
 * overloads go through SetupCommon, which calls SetUnit for monsters and SetItemSprite otherwise.
 * Both paths end by hiding or showing the frame sprite on this object and scaling the object to
 * match.
 */
using UnityEngine;

/// <summary>
/// ミッションアイテム受け取りモーダル
/// </summary>
public class RewardItemController : MonoBehaviour
{
	// ----------------------------------------------------------------
	// public 変数
	// ----------------------------------------------------------------
	public GameObject itemObj;
	/// <summary>
	/// Optional; every use is null-checked.
	/// </summary>
	public GameObject numberObj;
	/// <summary>
	/// When true, the per-type item scales are never applied.
	/// </summary>
	public bool nonScale;
	public bool hideFrame = true;

	private tk2dSprite item;
	private tk2dTextMesh number;
	/// <summary>
	/// Null when no UnitCellController is found on this object or its children; monster rewards
	/// then leave the item sprite showing.
	/// </summary>
	private UnitCellController unit;

	// ==============================================
	// Awake

	void Awake()
	{
		item = itemObj.GetComponent<tk2dSprite>();
        if(this.numberObj != null){
			number = numberObj.GetComponent<tk2dTextMesh>();
        }	
		unit = GetComponentInChildren<UnitCellController>();
	}

	/// <summary>
	/// Resets the cell first, so that a reused cell does not keep the previous reward's layout.
	/// </summary>
	private void Setup(int type)
	{
		// Scale goes back to 1 before the cases that shrink it, for example 0.9 for code 5 and 0.8
		// for codes 6 and 7.
		if( !nonScale ) item.scale = new Vector3(1,1,1);
		if ( null != unit ) unit.gameObject.SetActive(false);
		itemObj.SetActive(true);
		if(numberObj != null) numberObj.SetActive(true);
		switch(type){
		case 3:
			item.spriteId = item.GetSpriteIdByName("mbh_ico18");
			break;
		case 4:
			item.spriteId = item.GetSpriteIdByName("mbh_ico19");
			break;
		case 5:
			if( !nonScale ) item.scale = new Vector3(0.9f,0.9f,1);
			item.spriteId = item.GetSpriteIdByName("msh_stone");
			break;
		case 2:
			item.spriteId = item.GetSpriteIdByName("mbh_ico20");
			break;
		case 7:	// スタミナドリンク
			if( !nonScale ) item.scale = new Vector3(0.8f,0.8f,0.8f);
			item.spriteId = item.GetSpriteIdByName("mes_icon02");
			break;
		case 9:
			item.spriteId = item.GetSpriteIdByName("mes_icon03");
			break;
		case 6:
			if( !nonScale ) item.scale = new Vector3(0.8f,0.8f,0.8f);
			item.spriteId = item.GetSpriteIdByName("mes_icon04");
			break;
		case 8:
			item.spriteId = item.GetSpriteIdByName("mbh_ico21");
			break;
		case 10:
			item.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), "msp_ico01");
			break;
		case 13:
			item.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), "msp_ico01");
			break;
		// Any code not listed is used as a unit master id; the item and the count are hidden in
		// favour of the unit cell.
		default:
			if (unit != null) {
                UnitMasterModel unitModel = MasterManager.Instance.GetUnit (type);
				unit.SetupMaster(unitModel, 1);
				if(numberObj != null) numberObj.SetActive(false);
				if( null != unit ) unit.gameObject.SetActive(true);
				itemObj.SetActive(false);
			}
			break;
		}
		// The sprite on this object serves as the frame. With hideFrame set, its alpha is 0 and
		// the whole object is drawn at 0.9 scale.
		tk2dSprite f = this.GetComponent<tk2dSprite>();
		if (hideFrame){
			f.color = new Color(1f, 1f, 1f, 0f); 
			this.transform.localScale = Vector3.one * 0.9f;
		}
		else{
			f.color = new Color(1f, 1f, 1f, 1f);
			this.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// The text is set before Setup(type), which may hide the count object for unit rewards.
	/// </summary>
	public void Setup(int type, int num){
		if( number != null ) { 
			number.text = UnityUtility.NumString (GameUtility.GetRewardCount(type, num));
			number.Commit();
		}
		Setup (type);
    }

	public void Setup(RewardModel model){
		SetupCommon((GameUtility.RewardType)model.type, model.cnt, model.unit);
    }

	/// <summary>
	/// The unit model is built from the bonus fields whatever the type, but it is only read when
	/// the type is Monster.
	/// </summary>
	public void Setup(PurchaseBonusData bonusData){
		var addUnit =  AddUnitModel.GetAddUnitModel(bonusData.id, bonusData.monLv
													,  bonusData.monSlv
													,  bonusData.sub1Attr
													,  bonusData.sub2Attr
													,  bonusData.badges
													,  null
													,  true);
		SetupCommon((GameUtility.RewardType)bonusData.RewardType, bonusData.cnt, addUnit, bonusData.aid);
	}

	/// <summary>
	/// gachaAssetId is only read for Gacha rewards.
	/// </summary>
	void SetupCommon(GameUtility.RewardType type, int cnt, AddUnitModel addUnitModel, string gachaAssetId = null){
		if( number != null ) { 
			number.text = UnityUtility.NumString(GameUtility.GetRewardCount((int)type, cnt));
			number.Commit();
		}
		if (!nonScale) item.scale = new Vector3(1,1,1);
		if (this.unit != null) this.unit.gameObject.SetActive(false);
		if (null != itemObj) itemObj.SetActive(true);
		if (null != numberObj) numberObj.SetActive(true);
		if (type == GameUtility.RewardType.Monster)
		{
			SetUnit(addUnitModel);
		}
		else
		{
			SetItemSprite(type, gachaAssetId);
		}
		tk2dSprite f = this.GetComponent<tk2dSprite>();
		if (hideFrame){
			f.color = new Color(1f, 1f, 1f, 0f); 
			this.transform.localScale = Vector3.one * 0.9f;
		}
		else{
			f.color = new Color(1f, 1f, 1f, 1f);
			this.transform.localScale = Vector3.one;
		}
	}

	// モンスター情報設定
	void SetUnit(AddUnitModel addUnitModel)
	{
		// Without a unit cell, the item sprite stays visible.
		if (null == unit) { return; }
		unit.gameObject.SetActive(true);
		// If no model comes back, the cell is shown without being set up.
		UnitModel unitModel = UnitModel.GetUnitModel(addUnitModel, false);
		if (unitModel != null)
		{
			unit.Setup(unitModel, true);
		}
		if (null != numberObj) numberObj.SetActive(false);
		if (null != itemObj) itemObj.SetActive(false);
	}

	//報酬を判定して画像を設定
	void SetItemSprite(GameUtility.RewardType type, string gachaAssetId)
	{
		// Types not listed keep whatever sprite the item already had.
		switch (type) {
		case GameUtility.RewardType.Coin:
			item.spriteId = item.GetSpriteIdByName("mbh_ico20");
			break;
		case GameUtility.RewardType.Point:
			item.spriteId = item.GetSpriteIdByName("mbh_ico18");
			break;
		case GameUtility.RewardType.BTicket:
			item.spriteId = item.GetSpriteIdByName("mbh_ico19");
			break;
		case GameUtility.RewardType.Stone:
			if( !nonScale ) item.scale = new Vector3(0.9f,0.9f,1);
			item.spriteId = item.GetSpriteIdByName("msh_stone");
			break;
		case GameUtility.RewardType.ApDrug:
			if( !nonScale ) item.scale = new Vector3(0.8f,0.8f,0.8f);
			item.spriteId = item.GetSpriteIdByName("mes_icon04");
			break;
		case GameUtility.RewardType.StaDrug:
			if( !nonScale ) item.scale = new Vector3(0.8f,0.8f,0.8f);
			item.spriteId = item.GetSpriteIdByName("mes_icon02");
			break;
		case GameUtility.RewardType.Bp:
			item.spriteId = item.GetSpriteIdByName("mbh_ico21");
			break;
		case GameUtility.RewardType.BoxExpander:
			item.spriteId = item.GetSpriteIdByName("mes_icon03");
			break;
		case GameUtility.RewardType.Gacha:
			// Falls back to the shared icon when no login-bonus gacha sprite is set for this asset
			// id.
			if (!MenuUtility.SetLoginBonusGachaSprite(item, gachaAssetId))
			{
				item.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), "msp_ico01");
			}
			break;
		case GameUtility.RewardType.Crystal:
			item.spriteId = item.GetSpriteIdByName("meo_scrystal");
			break;
		}
	}
}
