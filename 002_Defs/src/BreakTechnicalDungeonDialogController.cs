/*
 * Variant of the conditional dungeon dialog that places a technical-condition panel at
 * conditionAnchor. On limited floors it instantiates limitedConditionPrefab instead and reads both
 * the technical and the limited controller from that one object. OnConditionSetup builds the panel
 * and shifts the layout, and OnConditionUpdate passes a stamina cost to the panel.
 */
using UnityEngine;

public class BreakTechnicalDungeonDialogController : BreakConditionalDungeonDialogController
{

	// 特殊条件のprefab
	[SerializeField]
	GameObject technicalConditionPrefab = null;

	// 特殊条件のコントローラ
	private TechnicalConditionController technicalCondition;

	/// <summary>
	/// On limited floors the window grows by 32, the condition anchor moves down 16, and the
	/// monster panel and auto anchor move down 32. Unlimited floors change no layout here.
	/// </summary>
	protected override void OnConditionSetup()
	{
		if (IsLimited) {
			CreateLimitedTechnicalCondition();
			// Added whenever the floor is limited, whether or not a panel was created.
			AddElasticOffsetY(32);
		}
		else {
			CreateTechnicalCondition();
		}
		
		if (technicalCondition != null) {
			technicalCondition.Setup(dungeonMaster, floorMaster);
		}

		if (limitedCondition != null) {
			DungeonUtility.UI.SetupLimitedCondition(this.limitedCondition, this.floorId);
			this.conditionAnchor.transform.AddLocalPositionY(-16);

			// 表示位置を下にずらす.
			this.floorMonstersObj.transform.AddLocalPositionY(-32);
			this.autoAnchor.transform.AddLocalPositionY(-32);
		}
	}

	/// <summary>
	/// Does nothing when no technical controller was found. Otherwise it passes the cost along with
	/// the sta field.
	/// </summary>
	protected override void OnConditionUpdate(int staminaCost)
	{
		if (technicalCondition != null) {
			technicalCondition.SetStamina(staminaCost, this.sta);
		}

	}


	/// <summary>
	/// Parents the new panel to conditionAnchor at zero local position and copies the dialog's
	/// layer.
	/// </summary>
	void CreateTechnicalCondition()
	{
		if (technicalConditionPrefab != null)
		{
			// 特殊条件のprefabからオブジェクトを作成
			GameObject statusObj = (GameObject)Instantiate(technicalConditionPrefab);

			// 特殊条件配置のアンカーを親に設定
			statusObj.transform.parent = conditionAnchor.transform;
			statusObj.transform.localPosition = Vector3.zero;

			// レイヤーを再帰的に変更する
			GameUtility.ChangeLayersRecursively(statusObj, this.gameObject.layer);

			// 特殊条件のコントローラを取得
			this.technicalCondition = statusObj.GetComponent<TechnicalConditionController>();
		}
	}

	/// <summary>
	/// One instance serves both roles, and either controller may be null if the prefab lacks it.
	/// </summary>
	void CreateLimitedTechnicalCondition()
	{
		if (limitedConditionPrefab != null)
		{
			// 特殊条件のprefabからオブジェクトを作成
			GameObject statusObj = (GameObject)Instantiate(limitedConditionPrefab);

			// 特殊条件配置のアンカーを親に設定
			statusObj.transform.parent = conditionAnchor.transform;
			statusObj.transform.localPosition = Vector3.zero;

			// レイヤーを再帰的に変更する
			GameUtility.ChangeLayersRecursively(statusObj, this.gameObject.layer);

			// 特殊条件のコントローラを取得
			this.technicalCondition = statusObj.GetComponent<TechnicalConditionController>();
			this.limitedCondition = statusObj.GetComponent<LimitedConditionController>();
		}
	}
}
