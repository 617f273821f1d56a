/*
 * Edits a multi-level custom sort held in a SortModel. Each of SORT_DEPTH_MAX rows shows that
 * level's key and an ascending/descending toggle, and one shared toggle sets the priority flag.
 * Setup stores the model; Start then calls Init, which hides the priority row for Album before
 * Refresh draws every row from the model. The order and priority handlers write straight into the
 * model as they update the UI. ReceivedMessage persists orders and the priority flag, and
 * ClearMessage resets all levels and redraws.
 */
using System;
using UnityEngine;

public class SortSelectCustomDialogController : UIDialogViewController
{
	private const string TAG = "SortSelectCustomDialogController";

	[SerializeField]
	private GameObject[] sortObjs;
	private tk2dUIButton[] sortButtons;
	private tk2dTextMesh[] sortLabels;
    
	[SerializeField]
	private GameObject[] orderObjs;
	private tk2dUIButton[] orderButtons;
	private UIShadowTextController[] orderLabels;
    
	[SerializeField]
    private GameObject priorityObj;
    private tk2dUIButton priorityButton;
    private UIShadowTextController priorityLabel;

	[Serializable]
	private class TextLabel
	{
		[Serializable]
		public class TextWithShadow
		{
			[SerializeField] public tk2dTextMesh main;
			[SerializeField] public tk2dTextMesh shadow;

			public void SetText(string text)
			{
				UnityUtility.SetText(main , text);
				UnityUtility.SetText(shadow, text);
			}
		}

		[SerializeField] public TextWithShadow order1;
		[SerializeField] public TextWithShadow order2;
		[SerializeField] public TextWithShadow order3;
		[SerializeField] public TextWithShadow order4;
		[SerializeField] public TextWithShadow order5;
        [SerializeField] public TextWithShadow priority;

        [SerializeField] public tk2dTextMesh buttonOK;
        [SerializeField] public tk2dTextMesh buttonClear;

		public void Setup()
		{
            priority.SetText(StringUtility.Dialogs.SortSelectCustomDialog.PRIORITY);
            
            UnityUtility.SetText(buttonOK, StringUtility.DECISION);
			UnityUtility.SetText(buttonClear, StringUtility.CLEAR);
		}
	}

	[SerializeField] private TextLabel textLabel;

	private SortModel sort = null;

	private UIElasticController elasticCtr;
	
	/// <summary>
	/// Must be called before Start, since Init and Refresh read sort.Place and the custom types.
	/// </summary>
	public void Setup(SortUtility.SortPlace place)
	{
		sort = MenuManager.Instance.GetSort(place);
	}
	
	public override void ReceivedMessage(int index)
	{
		// Runs for every index because the handlers have already written into the model.
		sort.SaveSortOrders();
        sort.SaveNoUsedPriority();
		base.ReceivedMessage(index);
	}
	
	public void ClearMessage(int index)
	{
		// Level 0 gets the place's default type and every deeper level gets None. Every order is
		// reset to false, which SetOrder shows as SORT_ORDER_UP.
		for (int i = 0; i < SortUtility.SORT_DEPTH_MAX; i++)
		{
			if (i == 0)
			{
				SortUtility.SortType defaultType = SortUtility.GetDefaultSortType(sort.Place);
				sort.SetCustomSortType(i, defaultType);
			}
			else
			{
				sort.SetCustomSortType(i, SortUtility.SortType.None);
			}
			sort.SetSortOrder(i, false);
		}
        sort.NoUsedPriority = true;
        Refresh();
	}

    protected override void Start()
    {
        base.Start();
		Init();
    }

    void Awake()
	{
		// These arrays are indexed by depth, and Refresh reads indices 0 to SORT_DEPTH_MAX-1, so
		// sortObjs and orderObjs need at least that many entries.
		sortButtons = new tk2dUIButton[sortObjs.Length];
		sortLabels = new tk2dTextMesh[sortObjs.Length];
		for (int i = 0; i < sortButtons.Length; i++)
		{
			sortButtons[i] = sortObjs[i].GetComponent<tk2dUIButton>();
			sortLabels[i] = sortObjs[i].GetComponentInChildren<tk2dTextMesh>();
		}

		orderButtons = new tk2dUIButton[orderObjs.Length];
		orderLabels = new UIShadowTextController[orderObjs.Length];
		for (int i = 0; i < orderButtons.Length; i++)
		{
			orderButtons[i] = orderObjs[i].GetComponent<tk2dUIButton>();
			orderLabels[i] = orderObjs[i].GetComponentInChildren<UIShadowTextController>();
		}
        
        priorityButton = priorityObj.GetComponent<tk2dUIButton>();
        priorityLabel = priorityObj.GetComponentInChildren<UIShadowTextController>();
        elasticCtr = gameObject.GetComponent<UIElasticController>();
	}
	
	private void Init()
	{
        if (sort.Place == SortUtility.SortPlace.Album)
		{
		    // Hides the parent of priorityObj, which is the whole priority row, and shrinks the
		    // layout by 75 units to close the gap.
		    priorityObj.transform.parent.gameObject.SetActive(false);
			elasticCtr.AddY(-75.0f);
		}
        
		textLabel.Setup();
        Refresh();
    }

	private void Refresh()
	{
		for (int i = 0; i < SortUtility.SORT_DEPTH_MAX; i++)
		{
	        SortUtility.SortType type = sort.GetCustomSortType(i);
	        // Rows with a key get one background sprite and None rows get another.
	        if (type != SortUtility.SortType.None)
	        {
	            sortButtons[i].UpdateEnableSprite("dialog_b01");
	        }
	        else
	        {
	            sortButtons[i].UpdateEnableSprite("dialog_b03");
	        }
	        sortLabels[i].text = SortUtility.GetSortButtonLabel(type);
	        sortLabels[i].Commit();

			bool isOrder = sort.GetSortOrder(i);
	        // SetOrder also writes the value back into the model; during Refresh it writes back
	        // the same value.
	        SetOrder(i, isOrder);
		}

		bool ignoreReserved = sort.NoUsedPriority;
        SetPriority(ignoreReserved);
	}

	private void SetOrder(int depth, bool isDown)
	{
		// true shows the pressed button with SORT_ORDER_DOWN shifted left to x -20; false shows
		// SORT_ORDER_UP at x 16.
		if (isDown)
		{
			orderButtons[depth].On();
			orderLabels[depth].Text = StringUtility.SORT_ORDER_DOWN;
			orderLabels[depth].gameObject.transform.localPosition = new Vector3(-20.0f, 0.0f, -1.0f);
		}
		else
		{
			orderButtons[depth].Off();
			orderLabels[depth].Text = StringUtility.SORT_ORDER_UP;
			orderLabels[depth].gameObject.transform.localPosition = new Vector3(16.0f, 0.0f, -1.0f);
		}
		sort.SetSortOrder(depth, isDown);
	}
    
    private void SetPriority(bool ignoreReserved)
	{
		// The label is inverted: ignoreReserved true shows the button on with the OFF text, and
		// false shows it off with the ON text. The model receives ignoreReserved unchanged.
		if (ignoreReserved)
		{
			priorityButton.On();
			priorityLabel.Text = StringUtility.OFF;
			priorityLabel.gameObject.transform.localPosition = new Vector3(-20.0f, 0.0f, -1.0f);
		}
		else
		{
			priorityButton.Off();
			priorityLabel.Text = StringUtility.ON;
			priorityLabel.gameObject.transform.localPosition = new Vector3(16.0f, 0.0f, -1.0f);
		}
		sort.NoUsedPriority = ignoreReserved;
	}

	void OrderDownMessage(int index)
	{
		// index is used directly as the row depth.
		SetOrder(index, true);
	}

	void OrderUpMessage(int index)
	{
		SetOrder(index, false);
	}

    void PriorityOffMessage(int index)
	{
		// The index is unused; Off sets ignoreReserved to true.
		SetPriority(true);
	}

	void PriorityOnMessage(int index)
	{
		SetPriority(false);
	}

}
