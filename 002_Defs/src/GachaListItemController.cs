/*
 * Fills one unit cell of a gacha list with the unit icon, its rarity stars, an optional bonus line
 * and a background colour. The colour depends on whether the recommended unit is special. Awake
 * looks up the components from the serialized objects, and Setup must run after it.
 */
using UnityEngine;

/// <summary>
/// ガチャリスト内のユニットアイコンの表示を司る
/// </summary>
public class GachaListItemController : MonoBehaviour {
	/// <summary>
	/// Lineup is the only type that does not lead to a web page, which is what IsWebTo reports.
	/// </summary>
	public enum ItemType {
		Lineup,
		DetailWeb,
		RatioWeb,
	}

	[SerializeField]
	private GameObject unitObj;
	private UnitPropertyController unit;

	[SerializeField]
	private GameObject rarityStarObj;
	private RarityStarController rarityStar;

	private GameObject unitAnimObj;

	[SerializeField]
	private GameObject unitAnimRoot;

	//おまけ情報(HyperUp、Fixなど)
	[SerializeField]
	private GameObject gachaBonusInfoObj;
	private GachaBonusInfoController gachaBonusInfo;

	[SerializeField]
	private GameObject bgSpriteObj;
	private tk2dSlicedSprite bgSprite;

	[SerializeField]
	private Color normalColor;
	[SerializeField]
	private Color specialColor;

	[SerializeField]
	private UIShadowTextController text;

	[SerializeField]
	private ItemType itemType;

	private UnitModel unitModel;

	public UnitModel UnitModel {
		get {
			return unitModel;
		}
	}

	/// <summary>
	/// Other code reads and sets this; this class never uses it.
	/// </summary>
	public GameObject UnitAnim {
		get {
			return unitAnimObj;
		}
		set {
			unitAnimObj = value;
		}
	}

	public bool IsWebTo {
		get {
			return ItemType.Lineup != itemType;
		}
	}

	public bool IsDetailWeb {
		get {
			return ItemType.DetailWeb == itemType;
		}
	}

	public bool IsRatioWeb {
		get {
			return ItemType.RatioWeb == itemType;
		}
	}

	public GameObject UnitAnimRoot {
		get {
			return unitAnimRoot;
		}
	}

	/////////////////////////////////////////////

	public void Setup(UnitModel _unitModel, RecommendUnitModel recommendUnit) {
		unitModel = _unitModel;

		// unit, rarityStar and bgSprite are looked up only when their objects are assigned, so
		// Setup needs all three set in the inspector.
		unit.Setup(unitModel, false, false);
		rarityStar.SetRarity(unitModel.Rarity);

		if (null != gachaBonusInfo) {
			// The bonus line gets the unit's MaxLv and SLv as the values its max-fix checks
			// compare against.
			gachaBonusInfo.Setup(recommendUnit, unitModel.MaxLv, unitModel.SLv);
		}

		bgSprite.color = recommendUnit.IsSpecial ? specialColor : normalColor;
	}

	/////////////////////////////////////////////

	public void SetText(string msg) {
		// Items without a text controller ignore the message.
		if (null != text) {
			UnityUtility.SetText(text, msg);
		}
	}

	/////////////////////////////////////////////

	void Awake() {
		if (null != unitObj) {
			unit = unitObj.GetComponent<UnitPropertyController>();
		}

		if (null != rarityStarObj) {
			rarityStar = rarityStarObj.GetComponent<RarityStarController>();
		}

		if (null != gachaBonusInfoObj) {
			gachaBonusInfo = gachaBonusInfoObj.GetComponent<GachaBonusInfoController>();
		}

		if (null != bgSpriteObj) {
			bgSprite = bgSpriteObj.GetComponent<tk2dSlicedSprite>();
		}
	}

	// nullチェック回避＆起動時間短縮のためのダミー
	private void TriggerDummy(int idx) { }
}
