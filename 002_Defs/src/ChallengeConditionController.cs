/*
 * Fills a challenge floor's condition panel with the area count, turn limit, area-size icon and
 * rule text, and updates the stamina cost separately. Awake caches the text and sprite components.
 * Setup stores the dungeon and floor, writes the labels, grows the rule background to fit taller
 * rule text, and returns the amount of growth. UpdateStamina reads the stored models, so it does
 * nothing until Setup has run.
 */
using UnityEngine;

public class ChallengeConditionController : MonoBehaviour {

	public GameObject staminaObj;
	private tk2dTextMesh staminaLabel;

	public GameObject areaCntObj;
	private tk2dTextMesh areaCntLabel;

	public GameObject turnLimitObj;
	private tk2dTextMesh turnLimitLabel;

	public GameObject areaSizeObj;
	private tk2dSprite areaSizeSprite;

	public GameObject ruleObj;
	private tk2dTextMesh ruleLabel;

	public GameObject ruleBgObj;
	private tk2dSlicedSprite ruleBg;

	private DungeonMasterModel dungeon;
	private FloorMasterModel floor;



	#region Unity Functions

	void Awake() {
		this.staminaLabel = this.staminaObj.GetComponent<tk2dTextMesh>();
		this.areaCntLabel = this.areaCntObj.GetComponent<tk2dTextMesh>();
		this.turnLimitLabel = this.turnLimitObj.GetComponent<tk2dTextMesh>();
		this.areaSizeSprite = this.areaSizeObj.GetComponent<tk2dSprite>();
		this.ruleLabel = this.ruleObj.GetComponent<tk2dTextMesh>();
		this.ruleBg = this.ruleBgObj.GetComponent<tk2dSlicedSprite>();
	}

	#endregion

	public float Setup( DungeonMasterModel _dungeon, FloorMasterModel _floor ) {
		this.dungeon = _dungeon;
		this.floor = _floor;

		// The format pads to two digits, so 3 becomes "03".
		this.areaCntLabel.text = string.Format("{0:00}", this.floor.areaCnt);
		this.areaCntLabel.Commit();

		if (this.floor.HasAreaTurn) {
			// When HasAreaTurn is true, the label shows "???" instead of maxTurn.
			this.turnLimitLabel.text = "???";
		}
		else {
			this.turnLimitLabel.text = UnityUtility.NumString(this.floor.maxTurn);
		}
		this.turnLimitLabel.Commit();

		this.areaSizeSprite.SetSprite( SpriteNameHelper.GetAreaSize(floor.mType) );

		var ruleStr = this.floor.c_data.GetRuleString();
		// A single character measures one line's height, and the extra height of the real rule
		// string is how much the background must grow. For example, a line height of 30 and a rule
		// height of 90 grow it by 60.
		var ruleSize = this.ruleLabel.GetCustomMeshDimensionsForString("A");
		var ruleStrSize = this.ruleLabel.GetCustomMeshDimensionsForString(ruleStr);

		var expandSize = 0.0f;
		var orgHeight = Mathf.Abs(ruleSize.y);
		var ruleHeight = Mathf.Abs(ruleStrSize.y);
		if (ruleHeight > orgHeight)
		{
			expandSize = ruleHeight - orgHeight;
			// The background only ever grows, and the growth is added on each Setup call.
			ruleBg.dimensions += new Vector2(0, expandSize);
		}
		this.ruleLabel.text = ruleStr;
		this.ruleLabel.Commit();


		// Returns the growth, which is zero when the rule is no taller than one line.
		return expandSize;
	}

	public void UpdateStamina() {
		if (this.dungeon == null || this.floor == null) return;

		// The cost depends on the bonus in effect at WWWManager's current time.
		var now = WWWManager.Instance.Now;
		var bonus = MasterManager.Instance.GetBonus(this.dungeon.id, now);

		MenuUtility.SetStaminaLabel(this.staminaLabel, MenuUtility.GetStaminaCost(this.dungeon, bonus, this.floor.sta, now), this.floor.sta);
	}
}
