/*
 * Lets the player edit a dungeon filter in a dialog. Setup copies MenuManager's current
 * DungeonFilterModel into dungeonFilter, labels the difficulty buttons and priority rows, and
 * paints them from that copy. A difficulty tap flips its flag and recolors the button, and
 * priority toggles write their flags through callbacks. ClearMessage resets the copy and repaints
 * both groups. Nothing reaches MenuManager until ReceivedMessage calls Save, which hands the copy
 * back. Awake builds the four priority rows and caches components, so it has to run before Setup,
 * which Start calls.
 */
using UnityEngine;

public class DungeonFilterDialogController : UIDialogViewController
{
	/////////////////////////////////////////////////////////
	// Constant Const
	private const float PropertyHeight = 65f;
	private const string TAG = "DungeonFilterDialogController";

	/////////////////////////////////////////////////////////
	// Local Fields

	private UIElasticController elasticCtr;

	// for difficulty
	[SerializeField]
	private GameObject[] difficultyButtonObjs;
	[SerializeField]
	private UIShadowTextController difficultyTitleLabel;

	// for Priority
	[SerializeField]
	private GameObject priorityItem0Obj;
	private ShadowTextAndToggleButtonController[] priorities;

	// common
	private tk2dTextMesh applyButton;
	private tk2dTextMesh clearButton;

	// flag
	private DungeonFilterModel dungeonFilter = DungeonFilterModel.Zero;

	/////////////////////////////////////////////////////////
	// Callbacks


	public override void ReceivedMessage(int index)
	{
		// Any dialog message saves first, so the edited filter is stored before the base class
		// handles the message.
		Save();
		base.ReceivedMessage(index);
	}

	public void Setup()
	{
		// flag
		dungeonFilter = new DungeonFilterModel(MenuManager.Instance.DungeonFilter.Flag);

		// for difficulty
		UnityUtility.SetText(difficultyTitleLabel,
			StringUtility.Dialogs.DungeonFilterDialog.DifficultyTitle);
		for (int i = 0, imax = difficultyButtonObjs.Length; i < imax; ++i)
		{
			var textMesh = difficultyButtonObjs[i].GetComponentInChildren<tk2dTextMesh>();
			// Label text is taken by button index, so the Difficulties strings must cover every
			// entry in difficultyButtonObjs.
			UnityUtility.SetText(textMesh, StringUtility.Dialogs.DungeonFilterDialog.Difficulties[i]);
		}
		SetDifficulty();

		// for the priority
		for (int i = 0, imax = priorities.Length; i < imax; ++i)
		{
			// Each lambda needs its own copy because the for variable is shared across iterations;
			// capturing i would give every callback the final value 4.
			int pri = i;
			UnityUtility.SetText(priorities[i].Label,
				StringUtility.Dialogs.DungeonFilterDialog.Priorities[i]);
			var toggleButton = priorities[i].ToggleButtton;
			toggleButton.Setup(dungeonFilter.GetPriority(pri),
				priorityOnLabels[pri], priorityOffLabels[pri],
				() => SetPriority(pri, true),
				() => SetPriority(pri, false));
		}
		// Extends the elastic frame by one row height for each cloned row: 65 × (4 − 1) = 195.
		elasticCtr.AddY(PropertyHeight * (priorities.Length - 1));

		// common
		UnityUtility.SetText(applyButton, StringUtility.DECISION);
		UnityUtility.SetText(clearButton, StringUtility.CLEAR);
	}

	public void ClearMessage(int index)
	{
		// Resets only the working copy; the stored filter changes on the next Save, and the two
		// refresh calls repaint the buttons from the cleared flags.
		dungeonFilter.Clear();
		SetDifficulty();
		SetPriority();
	}


	/////////////////////////////////////////////////////////
	// Local Methos (Callback)

	protected override void Start()
	{
		base.Start();
		Setup();
	}

	private static void SetColor(GameObject obj, bool isFilter)
	{
		// Missing or disabled buttons are left untouched.
		if (obj == null || !obj.activeSelf)
		{
			return;
		}
		// Selected buttons are drawn full white and unselected ones at half brightness; text
		// meshes need Commit before the new color shows.
		if (isFilter)
		{
			foreach (var sourite in obj.GetComponentsInChildren<tk2dBaseSprite>())
			{
				sourite.color = new Color(1.0f, 1.0f, 1.0f);
			}
			foreach (var textMesh in obj.GetComponentsInChildren<tk2dTextMesh>())
			{
				textMesh.color = new Color(1.0f, 1.0f, 1.0f);
				textMesh.Commit();
			}
		}
		else
		{
			foreach (var sourite in obj.GetComponentsInChildren<tk2dBaseSprite>())
			{
				sourite.color = new Color(0.5f, 0.5f, 0.5f);
			}
			foreach (var textMesh in obj.GetComponentsInChildren<tk2dTextMesh>())
			{
				textMesh.color = new Color(0.5f, 0.5f, 0.5f);
				textMesh.Commit();
			}
		}
	}


	/////////////////////////////////////////////////////////
	// methods

	private void Awake()
	{
		// common
		applyButton = transform.Find("BottomAnchor/ButtonApply")
			.GetComponentInChildren<tk2dTextMesh>();
		clearButton = transform.Find("BottomAnchor/ButtonClear")
			.GetComponentInChildren<tk2dTextMesh>();
		elasticCtr = GetComponent<UIElasticController>();

		// for prioritoes
		priorities = new ShadowTextAndToggleButtonController[4];
		for (int i = 0, imax = priorities.Length; i < imax; ++i)
		{
			GameObject tmp = null;
			if (i == 0)
			{
				// index==0は、0番目の要素を使用する
				tmp = priorityItem0Obj;
			}
			else
			{
				// index!=0はコピー
				tmp = Instantiate(priorityItem0Obj);
				tmp.transform.parent = priorityItem0Obj.transform.parent;
				tmp.transform.localPosition = priorityItem0Obj.transform.localPosition +
					new Vector3(0, -PropertyHeight * i);
			}
			// get component
			priorities[i] = tmp.GetComponent<ShadowTextAndToggleButtonController>();
		}
	}

	private void SetDifficulty()
	{
		for (int i = 0, imax = difficultyButtonObjs.Length; i < imax; ++i)
		{
			// Button i shows the difficulty flag with the same index.
			SetColor(difficultyButtonObjs[i], dungeonFilter.GetDifficulty(i));
		}
	}

	private void SetPriority()
	{
		for (int i = 0, imax = priorities.Length; i < imax; ++i)
		{
			var toggleButton = priorities[i].ToggleButtton;
			// Used after Clear to push the reset flags into the toggles, because the flags changed
			// without going through the toggles' callbacks.
			toggleButton.SetButton(dungeonFilter.GetPriority(i));
		}
	}

	private void Save()
	{
		MenuManager.Instance.DungeonFilter = dungeonFilter;
	}

	private void TriggerDifficulty(int dif)
	{
		// Flips the flag for this difficulty and repaints only that button.
		bool isEasy = !dungeonFilter.GetDifficulty(dif);
		dungeonFilter.SetDifficulty(dif, isEasy);
		SetColor(difficultyButtonObjs[dif], isEasy);
	}

	private void TriggerPriority(int pri)
	{
		// Flips a priority flag without updating its toggle visuals; the toggles themselves write
		// through SetPriority(pri, filtered).
		bool filter = !dungeonFilter.GetPriority(pri);
		dungeonFilter.SetPriority(pri, filter);
	}

	private void SetButtonColor(GameObject obj, bool isOn)
	{
		if (obj == null || !obj.activeSelf)
		{
			return;
		}
		if (isOn)
		{
			foreach (var sourite in obj.GetComponentsInChildren<tk2dBaseSprite>())
			{
				sourite.color = new Color(1.0f, 1.0f, 1.0f);
			}
		}
		else
		{
			foreach (var sourite in obj.GetComponentsInChildren<tk2dBaseSprite>())
			{
				sourite.color = new Color(0.5f, 0.5f, 0.5f);
			}
		}
	}
	/// <summary>
	/// On and off captions for the four priority toggles, one per row built in Awake.
	/// </summary>
	private static readonly string[] priorityOnLabels = new string[] {
		StringUtility.Dialogs.DungeonFilterDialog.Invisible,
		StringUtility.Dialogs.DungeonFilterDialog.Invisible,
		StringUtility.Dialogs.DungeonFilterDialog.Invisible,
		StringUtility.Dialogs.DungeonFilterDialog.Invisible
	};
	private static readonly string[] priorityOffLabels = new string[] {
		StringUtility.Dialogs.DungeonFilterDialog.Visible,
		StringUtility.Dialogs.DungeonFilterDialog.Visible,
		StringUtility.Dialogs.DungeonFilterDialog.Visible,
		StringUtility.Dialogs.DungeonFilterDialog.Visible
	};

	/// <summary>
	/// dungeonFilter情報設定.
	/// </summary>
	private void SetPriority(int pri, bool filtered)
	{
		dungeonFilter.SetPriority(pri, filtered);
	}
}
