/*
 * Extends the dungeon dialog for challenge floors, adding challenge conditions, a deck,
 * win-condition text and an optional hint. After the base Setup, it grows the layout by the height
 * these parts need. The middle block moves down by the condition height, the bottom block moves
 * down by 140 when a hint exists, and the content is recentered while the background and window
 * sprites grow by the total.
 */
using UnityEngine;

public class BreakChallengeDungeonDialogController : BreakDungeonDialogController
{
	public GameObject conditionObj;
	ChallengeConditionController condition;

	public GameObject deckObj;
	ChallengeDeckController deck;

	public GameObject winExplainObj;
	tk2dTextMesh winExplain;

	public GameObject hintObj;
	tk2dTextMesh hint;

	public GameObject contents;
	public GameObject middles;
	public GameObject bottoms;

	[SerializeField]
	TextLabel2 textLabel2;

	[System.Serializable]
	private class TextLabel2
	{
		[SerializeField]
		public tk2dTextMesh deckRootTitle;
		[SerializeField]
		public tk2dTextMesh winRuleTitle;

		public void Setup()
		{
			UnityUtility.SetText(this.deckRootTitle, StringUtility.Dialogs.BreakChallengeDungeonDialog.DECK_ROOT_TITLE);
			UnityUtility.SetText(this.winRuleTitle, StringUtility.Dialogs.BreakChallengeDungeonDialog.WIN_RULE_TITLE);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		condition = conditionObj.GetComponent<ChallengeConditionController>();
		deck = deckObj.GetComponent<ChallengeDeckController>();
		winExplain = winExplainObj.GetComponent<tk2dTextMesh>();
		hint = hintObj.GetComponentInChildren<tk2dTextMesh>();

		// The hint starts hidden; Setup shows it only when the floor has hint text.
		UnityUtility.Deactive(hintObj);
	}

	protected override void Start()
	{
		// Set before calling base.Start, so that call already sees it.
		skipAddExplainOffsetY = true;
		base.Start();

		textLabel2.Setup();
	}

	protected override void Update()
	{
		base.Update();
		// The stamina shown in the condition panel is refreshed every frame.
		condition.UpdateStamina();
	}

	public override void Setup(int dungeonId, int floorId, System.Action<UnitModel> whenUnitSelected)
	{
		base.Setup(dungeonId, floorId, whenUnitSelected);

		var d = MasterManager.Instance.GetDungeon(dungeonId, false);
		var floor = d.GetFloor(floorId);
		float addHeight = 0f;

		// condition.Setup returns the extra height its content needs, and only a positive value
		// moves the middle block.
		if ((addHeight = condition.Setup(d, floor)) > 0f)
		{
			middles.transform.localPosition += new Vector3(0f, -addHeight, 0f);
		}

		deck.Setup(floor, d.trial);

		winExplain.text = floor.c_data.txtCon;
		winExplain.Commit();

		if (string.IsNullOrEmpty(floor.c_data.txtHnt))
		{
			UnityUtility.Deactive(hintObj);
		}
		else
		{
			UnityUtility.Active(hintObj);
			hint.text = floor.c_data.txtHnt;
			hint.Commit();
			// A hint adds a fixed 140 to the height.
			bottoms.transform.localPosition += new Vector3(0f, -140f, 0f);
			addHeight += 140f;
		}

		if (addHeight > 0f)
		{
			// Content moves by half the added height while both sprites grow by all of it; e.g. 60
			// from conditions plus 140 for a hint gives 200, shifting the content by +100 on y.
			contents.transform.localPosition += new Vector3(0f, addHeight / 2f, 0f);
			bgSprite.dimensions += new Vector2(0, addHeight);
			windowSprite.dimensions += new Vector2(0, addHeight);
		}
	}
}
