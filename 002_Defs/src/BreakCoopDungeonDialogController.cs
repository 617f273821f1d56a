/*
 * Extends the conditional dungeon dialog for a map node. Before the base Start runs, it shows a
 * success or failure counter from the node's map point. After the base Start, it replaces the
 * caption and header, and a completed boss node keeps only a back button. The node must be set
 * before Setup, because the OnConditionSetup hook reads its terrain when it creates a condition
 * panel. That panel then receives each frame's stamina cost.
 */
using System;
using UnityEngine;

public class BreakCoopDungeonDialogController : BreakConditionalDungeonDialogController
{
	[SerializeField]
	private GameObject completedObj = null;

	[SerializeField]
	private GameObject challengeObj = null;
	private tk2dSlicedSprite challengeSprite = null;
	private UIShadowTextController challengeLabel = null;

	[SerializeField]
	private GameObject coopConditionPrefab = null;
	private CoopConditionController coopCondition = null;

	private FmNode node = null;
	private MpRtMapPointModel rtMapPoint = null;

	public void Setup(
		FmNode node_,
		MpRtMapPointModel rtMapPoint_,
		int dungeonId,
		int floorId,
		Action<UnitMasterModel> whenUnitSelected)
	{
		this.node = node_;
		this.rtMapPoint = rtMapPoint_;

		// node is assigned first because this Setup reaches SetupCommon, whose OnConditionSetup
		// hook reads node.
		this.Setup(dungeonId, floorId, whenUnitSelected);
	}

	public void SetupNg(FmNode node_, GameUtility.TechnicalNgReason reason_, int dungeonId, int floorId, Action<UnitModel> whenUnitSelected, Action<UnitMasterModel> whenUnitMasterSelected)
	{
		this.node = node_;

		// rtMapPoint is not assigned on this path, so Start shows a counter only if an earlier
		// Setup set it.
		this.SetupNg(reason_, dungeonId, floorId, whenUnitSelected, whenUnitMasterSelected);
	}

	protected override void Awake()
	{
		base.Awake();

		this.challengeSprite = this.challengeObj.GetComponent<tk2dSlicedSprite>();
		this.challengeLabel = this.challengeObj.GetComponentInChildren<UIShadowTextController>(true);
	}

	protected override void Start()
	{
		// Boss and empty nodes both show successes before failures. Only a boss node with
		// BossCompleted is treated as completed, and its disableAutoButton is set before
		// base.Start runs.
		var completed = false;
		if (node.m_info.m_eType == FmNodeInfo.eNodeType.Boss)
		{
			if (rtMapPoint != null)
			{
				if (0 < rtMapPoint.succeeded)
				{
					this.challengeObj.SetActive(true);

					// The count is capped for display: more successes than DungeonClearLimit show
					// the limit.
					var count = Math.Min(rtMapPoint.succeeded, Defs.Coop.DungeonClearLimit);
					UnityUtility.SetText(this.challengeLabel, count.ToString());

					if (rtMapPoint.BossCompleted)
					{
						// complete
						this.completedObj.SetActive(true);
						completed = true;

						disableAutoButton = true;
					}

					this.AdjustChallengeLabel();
				}
				else if (0 < rtMapPoint.failed)
				{
					this.challengeObj.SetActive(true);

					// Failures switch the badge sprite and the label gradient, and the count is
					// capped by DungeonFailureLimit.
					this.challengeSprite.SetSprite("map_mj_lose01");
					this.challengeLabel.SetGradient(5, 5);

					var count = Math.Min(rtMapPoint.failed, Defs.Coop.DungeonFailureLimit);
					UnityUtility.SetText(this.challengeLabel, count.ToString());

					this.AdjustChallengeLabel();
				}
			}
		}
		else if (node.m_info.m_eType == FmNodeInfo.eNodeType.Empty)
		{
			if (rtMapPoint != null)
			{
				if (0 < rtMapPoint.succeeded)
				{
					this.challengeObj.SetActive(true);

					var count = Math.Min(rtMapPoint.succeeded, Defs.Coop.DungeonClearLimit);
					UnityUtility.SetText(this.challengeLabel, count.ToString());

					this.AdjustChallengeLabel();
				}
				else if (0 < rtMapPoint.failed)
				{
					this.challengeObj.SetActive(true);

					this.challengeSprite.SetSprite("map_mj_lose01");
					this.challengeLabel.SetGradient(5, 5);

					var count = Math.Min(rtMapPoint.failed, Defs.Coop.DungeonFailureLimit);
					UnityUtility.SetText(this.challengeLabel, count.ToString());

					this.AdjustChallengeLabel();
				}
			}
		}

		base.Start();

		// This runs after base.Start, so the caption set here comes last.
		this.textLabel.Setup(StringUtility.Dialogs.CoopBreakDungeonDialog.Caption);

		// When the dungeon name is empty, the node's map position string is used instead, if a map
		// core exists.
		if (UnityUtility.IsNullOrEmpty(this.dungeonName.text))
		{
			FmMapCore core = MpUtility.GetMapCore();
			if (core != null)
			{
				UnityUtility.SetText(this.dungeonName, core.GetMapPosStr(node.m_index));
			}
		}

		UnityUtility.SetText(this.floorName, StringUtility.Dialogs.CoopBreakDungeonDialog.Header);

		// A completed boss hides the yes button, relabels the no button as back and moves it to x
		// = 0.
		if (completed)
		{
			this.yesSpriteObj.SetActive(false);

			UnityUtility.SetText(this.textLabel.buttonNo, StringUtility.BACK);

			// left align
			var localPosition = this.noSpriteObj.transform.localPosition;
			localPosition.x = 0f;
			this.noSpriteObj.transform.localPosition = localPosition;

			UnityUtility.SetText(this.textLabel.caption, StringUtility.Dialogs.CoopBreakDungeonDialog.Completed);
		}
	}

	protected override void OnConditionSetup()
	{
		if (this.coopConditionPrefab != null)
		{
			// The panel is parented under conditionAnchor at zero local position and given this
			// dialog's layer. The elastic offset then grows by 32, the condition moves down 16,
			// and the monsters and the auto anchor move down 32 to make room.
			var conditionObj = UnityEngine.Object.Instantiate(this.coopConditionPrefab);
			conditionObj.transform.parent = this.conditionAnchor.transform;
			conditionObj.transform.localPosition = UnityEngine.Vector3.zero;
			GameUtility.ChangeLayersRecursively(conditionObj, this.gameObject.layer);

			this.coopCondition = conditionObj.GetComponent<CoopConditionController>();
			this.coopCondition.Setup(this.node.m_info.m_eTerrain, this.dungeonMaster, this.floorMaster);

			// adjust elastic body offset
			this.AddElasticOffsetY(32f);

			// move condition
			this.conditionAnchor.transform.AddLocalPositionY(-16f);

			// move floor monsters
			this.floorMonstersObj.transform.AddLocalPositionY(-32f);

			// move auto anchor
			this.autoAnchor.transform.AddLocalPositionY(-32f);
		}
	}

	protected override void OnConditionUpdate(int staminaCost)
	{
		if (this.coopCondition != null)
		{
			// Passes the current cost together with the floor's base stamina.
			this.coopCondition.SetStamina(staminaCost, this.sta);
		}
	}

	private void AdjustChallengeLabel()
	{
		// The badge widens by the label width minus a 10-unit margin. For example, a 50-wide label
		// adds 40; since 40 is more than 20, the floor name, condition, monsters and auto anchor
		// move down 40 and the elastic offset grows by 40. A 25-wide label adds 15 and moves
		// nothing.
		var margin = 10f;
		var width = this.challengeLabel.GetMeshDimensions.x;
		var diff = width - margin;
		var dimensions = this.challengeSprite.dimensions;
		dimensions.x += diff;
		this.challengeSprite.dimensions = dimensions;

		if (20f < diff)
		{
			var offset = 40f;

			this.floorName.gameObject.transform.AddLocalPositionY(-offset);
			this.conditionAnchor.transform.AddLocalPositionY(-offset);
			this.floorMonstersObj.transform.AddLocalPositionY(-offset);
			this.autoAnchor.transform.AddLocalPositionY(-offset);

			// adjust elastic body offset
			this.AddElasticOffsetY(offset);
		}
	}
}
