/*
 * Drives one login-bonus stamp cell, which shows either a unit cell or a reward item icon with its
 * count. It also toggles overlays for the received, capsule, next and golden states. Awake caches
 * components from the serialized objects, then Setup or SetupComplete fills the cell through
 * SetupBonus. The caller sets state with the setters and plays the two coroutine animations. The
 * bg, unit skill level, get and next objects may be left unassigned and their setters check for
 * that, while the item, count and unit objects are always used.
 */
using UnityEngine;
using System.Collections;

public class StampItemController : MonoBehaviour {
	[SerializeField]
	private GameObject bgObj;
	private tk2dBaseSprite bgSprite;
	[SerializeField]
	private GameObject itemObj;
	private tk2dBaseSprite itemSprite;
	[SerializeField]
	private GameObject itemCountObj;
	private tk2dTextMesh itemCountLabel;
	[SerializeField]
	private GameObject unitCellObj;
	private UnitCellController unitCell;
	[SerializeField]
	private GameObject unitSlvObj;
	private tk2dTextMesh unitSlvLabel;
	[SerializeField]
	private GameObject unitCountObj;
	private tk2dTextMesh unitCountLabel;
	[SerializeField]
	private GameObject getObj;
	private tk2dBaseSprite getSprite;
	[SerializeField]
	private GameObject capsuleObj;
	[SerializeField]
	private GameObject nextObj;
	private tk2dBaseSprite nextSprite;

	/// <summary>
	/// Holds the collection the item sprite had in Awake; the non-gacha branch of SetupBonus passes
	/// it explicitly.
	/// </summary>
	private tk2dSpriteCollectionData originalSpriteCollection;

	public tk2dSpriteCollectionData OriginalSpriteCollection {
		get { return this.originalSpriteCollection; }
		set { this.originalSpriteCollection = value; }
	}

	/// <summary>
	/// Regular daily items also hide the next marker; SetupComplete leaves the marker as it was.
	/// </summary>
	public void Setup(LoginBonusMasterModel.Bonuses.Item item) {
	    this.SetupBonus(item.content);
	    this.SetNext(false);
	}

	public void SetupComplete(LoginBonusMasterModel.Bonuses.CompleteItem completeItem) {
	    this.SetupBonus(completeItem.content);
	}

	public void SetGet(bool hasGotten) {
	    if(this.getObj == null) return;
	    this.getObj.SetActive(hasGotten);
	}

	public void SetCapsule(bool capsule) {
	    if(this.capsuleObj == null) return;
	    this.capsuleObj.SetActive(capsule);
	}

	public void SetAngle(float degree) {
	    if(this.bgObj == null) return;
	    this.bgObj.transform.localRotation = Quaternion.Euler(0f, 0f, degree);
	}

	public void SetNext(bool next) {
	    if(this.nextObj == null) return;
	    this.nextObj.SetActive(next);
	}

	public void SetGolden(bool golden) {
	    if(this.bgSprite == null) return;
	    // Switches the background between two sprite names within the sprite's current collection.
	    this.bgSprite.SetSprite( golden ? "login2_mse_pt01" : "login2_ms_pt01");
	}

	/// <summary>
	/// Needs getObj and its sprite, because the coroutine uses them without a null check.
	/// </summary>
	public void StartGetAnimation() {
	    StartCoroutine(this.GetAnimationExec());
	}

	public void StartNextAnimation() {
	    StartCoroutine(this.NextAnimationExec());
	}


	private void Awake() {
		this.itemSprite = this.itemObj.GetComponent<tk2dBaseSprite>();
		this.originalSpriteCollection = this.itemSprite.Collection;
		
		this.itemCountLabel = this.itemCountObj.GetComponent<tk2dTextMesh>();
		this.unitCell = this.unitCellObj.GetComponent<UnitCellController>();
		if(this.unitSlvObj != null)
			this.unitSlvLabel = this.unitSlvObj.GetComponent<tk2dTextMesh>();
		this.unitCountLabel = this.unitCountObj.GetComponent<tk2dTextMesh>();

		if(this.getObj != null)
			this.getSprite = this.getObj.GetComponent<tk2dBaseSprite>();
		if(this.nextObj != null)
			this.nextSprite = this.nextObj.GetComponent<tk2dBaseSprite>();
		if(this.bgObj != null)
			this.bgSprite = this.bgObj.GetComponent<tk2dBaseSprite>();
	}

	private void SetupBonus(PurchaseBonusData bonus) {
		// Unit rewards hide the item icon and build a UnitModel from the bonus fields. The count
		// is shown only when it is above 1, and the skill level only when it is above 1.
		if(bonus.isMonster) {
			this.itemObj.SetActive(false);
			this.unitCellObj.SetActive(true);
			UnitModel unit = UnitModel.GetUnitModel( bonus.id, 0, bonus.monLv, bonus.monSlv, 0, bonus.sub1Attr, bonus.sub2Attr, bonus.badges, null, 0 );
			this.unitCell.Setup(unit, true);
		    if(1 < bonus.cnt) {
		        this.unitCountObj.SetActive(true);
		        UnityUtility.SetText(this.unitCountLabel, UnityUtility.NumString(bonus.cnt));
		    }else{
		        this.unitCountObj.SetActive(false);
		    }
		    if(this.unitSlvObj != null) {
		        if(1 < bonus.monSlv) {
		            this.unitSlvObj.SetActive(true);
		            UnityUtility.SetText(this.unitSlvLabel, StringUtility.UNIT_SKILL_LEVEL + UnityUtility.NumString(bonus.monSlv));
		        }else{
		            this.unitSlvObj.SetActive(false);
		        }
		    }
		}else{
		    this.itemObj.SetActive(true);

			// Gacha rewards try the gacha sprite first. When that call returns false, or the
			// reward is not gacha, the default sprite named by reward type is used.
			if(bonus.RewardType == GameUtility.RewardType.Gacha && MenuUtility.SetLoginBonusGachaSprite(this.itemSprite, bonus.aid)) {
			}else {
				this.itemSprite.SetSprite(this.originalSpriteCollection, MenuUtility.GetLoginBonusSpriteName(bonus.RewardType));
			}

			// The count shown comes from GameUtility.GetRewardCount rather than straight from
			// bonus.cnt.
			UnityUtility.SetText(this.itemCountLabel, UnityUtility.NumString(GameUtility.GetRewardCount(bonus.type, bonus.cnt)));
		        
		    this.unitCellObj.SetActive(false);
		}
	}
	
	private IEnumerator GetAnimationExec() {
	    float inTime = 0.1f;
	    float outTime = 0.033333335f;
	    float scaleMin = 0.9f;
	    float scaleMax = 2f;
	    float counter = 0f;
	    // Starts at twice normal size and shrinks to 0.9 while fading in over 0.1 s. It then
	    // settles to 1 over a shorter second phase, giving a small bounce.
	    this.getObj.SetActive(true);
	    this.getObj.transform.localScale = new Vector3(scaleMax, scaleMax);
	    while(counter < inTime) {
	        yield return null;
	        // Time is added after the yield, so the first frame keeps the starting pose. Clamping
	        // val to 1 makes the last step land exactly on the end values.
	        counter += Time.deltaTime;
	        float val = Mathf.Min(counter / inTime, 1f);
	        float scale = Mathf.SmoothStep(scaleMax, scaleMin, val);
	        this.getObj.transform.localScale = new Vector3(scale, scale);
	        this.getSprite.color = new Color(1f, 1f, 1f, val);
	    }

	    counter = 0f;
	    while(counter < outTime) {
	        yield return null;
	        counter += Time.deltaTime;
	        float val = Mathf.Min(counter / outTime, 1f);
	        float scale2 = Mathf.SmoothStep(scaleMin, 1f, val);
	        this.getObj.transform.localScale = new Vector3(scale2, scale2);
	    }
	}
	
	private IEnumerator NextAnimationExec() {
	    float inTime = 0.13333334f;
	    float outTime = 0.033333335f;
	    float scaleMin = 0.7f;
	    float rotationMax = 150f;
	    float rotationMin = -20f;
	    float counter = 0f;
	    // Starts at 0.7 size, turned 150 degrees. It grows to 1 while turning to -20 and fading
	    // in, then turns back to 0 in the short second phase.
	    this.nextObj.SetActive(true);
	    this.nextObj.transform.localScale = new Vector3(scaleMin, scaleMin);
	    this.nextObj.transform.localRotation = Quaternion.Euler(0f, 0f, rotationMax);
	    while(counter < inTime) {
	        yield return null;
	        counter += Time.deltaTime;
	        float val = Mathf.Min(counter / inTime, 1f);
	        float scale = Mathf.SmoothStep(scaleMin, 1f, val);
	        this.nextObj.transform.localScale = new Vector3(scale, scale);
	        float angle = Mathf.SmoothStep(rotationMax, rotationMin, val);
	        this.nextObj.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	        this.nextSprite.color = new Color(1f, 1f, 1f, val);
	    }

	    counter = 0f;
	    while(counter < outTime) {
	        yield return null;
	        counter += Time.deltaTime;
	        float val = Mathf.Min(counter / outTime, 1f);
	        float angle2 = Mathf.SmoothStep(rotationMin, 0f, val);
	        this.nextObj.transform.localRotation = Quaternion.Euler(0f, 0f, angle2);
	    }
	}
}
