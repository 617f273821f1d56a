/*
 * Shows a grid of sort-key buttons for one SortModel taken from MenuManager. It edits either the
 * main sort type (depth below zero) or one level of a custom multi-level sort (depth zero or
 * more). Awake caches components from the serialized objects and fixed child paths. Setup must run
 * after Awake: it picks one of four setup routines by place and depth, and each routine labels the
 * slots from a type list, lights the current type and stores depth. SortMessage, given a sort-type
 * value, moves the lit state and updates the shared sortType. ReceivedMessage then writes sortType
 * back through Save unless index 3 closed the dialog.
 */
using System;
using UnityEngine;

public class SortDialogController : UIDialogViewController
{
	private const string TAG = "SortDialogController";

	[SerializeField] private GameObject customObj;
	private tk2dSprite      customSprite;
	[SerializeField] private GameObject filterObj;
	private tk2dSprite      filterSprite;
	private GameObject      priorityObj;
	private tk2dSprite      prioritySprite;

	[SerializeField]
	private GameObject[] sortObjs;
	private tk2dUIButton[] sortButtons;
	private tk2dTextMesh[] sortLabels;
	
	private SortUtility.SortType sortType;
	
	/// <summary>
	/// Maps grid slot i to a sort type, so the array order is the on-screen order. GetButtonIndex
	/// searches this array and resolves a type that is not in it to slot 0.
	/// </summary>
	private static readonly SortUtility.SortType[] DefaultButtonTypes = new SortUtility.SortType[]
	{
		SortUtility.SortType.Uid,
		SortUtility.SortType.Attr,
		SortUtility.SortType.Atk,
		SortUtility.SortType.Hp,
		SortUtility.SortType.Cos,
		SortUtility.SortType.Lv,
        SortUtility.SortType.Rar,
		SortUtility.SortType.Fav,
		SortUtility.SortType.Badge,
        SortUtility.SortType.Type,
        SortUtility.SortType.Skill,
        SortUtility.SortType.Crystal
	};

	/// <summary>
	/// Holds nine album types; album setups hide every slot past index 8.
	/// </summary>
	private static readonly SortUtility.SortType[] AlbumButtonTypes = new SortUtility.SortType[]
	{
		SortUtility.SortType.Number,
		SortUtility.SortType.Attr,
		SortUtility.SortType.Atk,
		SortUtility.SortType.Hp,
		SortUtility.SortType.Cos,
        SortUtility.SortType.Rar,
        SortUtility.SortType.Type,
        SortUtility.SortType.Skill,
        SortUtility.SortType.Crystal
	};
	
	/// <summary>
	/// -1 means the main sort type is being edited, and 0 or more is the custom level passed to
	/// Setup. Save and OnButtonChanged both branch on this value.
	/// </summary>
	private int depth;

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

		[SerializeField] public TextWithShadow title;

		[SerializeField] public tk2dTextMesh buttonNone;
		[SerializeField] public tk2dTextMesh buttonOK;
		[SerializeField] public tk2dTextMesh buttonBack;

		public void Setup()
		{
			title.SetText(StringUtility.Dialogs.SortCustomDialog.TITLE);

			UnityUtility.SetText(buttonNone, StringUtility.SORT_NONE);
			UnityUtility.SetText(buttonOK  , StringUtility.DECISION);
			if (buttonBack != null)
			{
				UnityUtility.SetText(buttonBack, StringUtility.BACK);
			}
		}
	}

	[SerializeField] private TextLabel textLabel;

	[SerializeField] private GameObject buttonNoneObj;
	/// <summary>
	/// Resolved in Awake only when buttonNoneObj is assigned. The custom setups and SortMessage
	/// call On and Off on it without a null check, so custom layouts need it.
	/// </summary>
	private tk2dUIButton                buttonNone;

	private SortModel sort;
	private UIElasticController elasticCtr;
	private tk2dUIButton applyButton;
	/// <summary>
	/// Falls back to Default before Setup assigns sort, so GetButtonTypes then returns
	/// DefaultButtonTypes.
	/// </summary>
	private SortUtility.SortPlace Place
	{
		get
		{
			if (sort == null)
			{
				return SortUtility.SortPlace.Default;
			}
			return sort.Place;
		}
	}
	public void Setup(int depth, SortUtility.SortPlace place)
	{
		// The model is fetched first because every setup routine reads it.
		sort = MenuManager.Instance.GetSort(place);
		
		// Album places always use the album routines, and the sign of depth picks main or custom:
		// Setup(2, Album) runs AlbumCustomSetup(2), while Setup(-1, Default) runs MainSetup.
		if (place == SortUtility.SortPlace.Album)
		{
			if (depth < 0)
			{
				AlbumMainSetup();
			}
			else
			{
				AlbumCustomSetup(depth);
			}
			return;
		}
		
		if (depth < 0)
		{
			MainSetup();
		}
		else
		{
			CustomSetup(depth);
		}
	}
	/// <summary>
	/// Index 1 forces SortMessage(101) before saving. Any index except 3 saves, so index 3 closes
	/// without writing sortType back. The base class handles the close afterwards.
	/// </summary>
	public override void ReceivedMessage(int index)
	{
		// タイプの切り替わった時
		if (index == 1)
		{
			SortMessage(101);
		}
		
		// 通常以外で閉じた時に保存しない
		if (index != 3)
		{
			Save();
		}
		
		base.ReceivedMessage(index);
	}
	
	protected override void Start()
	{
		base.Start();
		
		textLabel.Setup();
	}

	private void Awake()
	{
		if (customObj != null)
		{
			customSprite = customObj.GetComponent<tk2dSprite>();
		}
		if (filterObj != null)
		{
			filterSprite = filterObj.GetComponent<tk2dSprite>();
		}
		
		var priorityObjTr = transform.Find("TopAnchor/Top/Priority");
		if (priorityObjTr != null)
		{
			priorityObj = priorityObjTr.gameObject;
			prioritySprite = priorityObjTr.GetComponent<tk2dSprite>();
		}
		
		// sortButtons and sortLabels run parallel to sortObjs, so index i names the same button in
		// all three arrays.
		sortButtons = new tk2dUIButton[sortObjs.Length];
		sortLabels = new tk2dTextMesh[sortObjs.Length];
		for (int i = 0; i < sortButtons.Length; i++)
		{
			sortButtons[i] = sortObjs[i].GetComponent<tk2dUIButton>();
			sortLabels[i] = sortObjs[i].GetComponentInChildren<tk2dTextMesh>();
		}

		if (buttonNoneObj != null)
		{
			buttonNone = buttonNoneObj.GetComponent<tk2dUIButton>();
			var buttonNoneLabel = buttonNoneObj.GetComponentInChildren<tk2dTextMesh>();
			UnityUtility.SetText(buttonNoneLabel, StringUtility.SORT_NONE);
		}
		
		elasticCtr = gameObject.GetComponent<UIElasticController>();
		
		// The apply button is optional; OnButtonChanged does nothing when it is absent.
		Transform tr = transform.Find("BottomAnchor/Buttons/ButtonOK");
		if (tr != null)
		{
			applyButton = tr.GetComponent<tk2dUIButton>();
		}
	}

	/// <summary>
	/// Hides slots past the list length. At the SelectGvmMember place it greys out the Uid, Fav and
	/// Skill buttons. OnButtonChanged is not called here because it returns at depth -1 anyway.
	/// </summary>
	private void MainSetup()
	{
		depth = -1;

		sortType = sort.SortType;
		SetCustomButtonActive(sort.IsCustomSort);
		SetFilterButtonActive(sort.FilterActive);
		
		if (priorityObj != null)
		{
			priorityObj.SetActive(false);
		}
		
		var list = GetButtonTypes();
		
		for (int i = 0, max = sortObjs.Length; i < max; i++)
		{
			if (i < list.Length)
			{
				SortUtility.SortType type = list[i];

				sortLabels[i].text = SortUtility.GetSortButtonLabel(type);
				sortLabels[i].Commit();
			
				sortButtons[i].Index = (int)type;
				// At most one slot is lit. When sortType is Custom or None, no slot lights, and
				// the custom sprite set above shows the state instead.
				if (sortType == type)
				{
					sortButtons[i].On();
				}
				else
				{
					sortButtons[i].Off();
				}
			
				if (sort.Place == SortUtility.SortPlace.SelectGvmMember && IsGvmIgnoreType(type))
				{
					DisableButton(sortButtons[i]);
				}
			}
			else
			{
				sortObjs[i].SetActive(false);
			}
		}

	}
	/// <summary>
	/// Unlike MainSetup, this reads list[i] for every slot, so it requires sortObjs.Length to be no
	/// larger than the type list.
	/// </summary>
	private void CustomSetup(int _depth)
	{
		depth = _depth;

		sortType = sort.GetCustomSortType(depth);
		
		var list = GetButtonTypes();
		
		for (int i = 0, max = sortObjs.Length; i < max; i++)
		{
			SortUtility.SortType type = list[i];
			
			sortLabels[i].text = SortUtility.GetSortButtonLabel(type);
			sortLabels[i].Commit();
			
			sortButtons[i].Index = (int)type;
			if (sortType == type)
			{
				sortButtons[i].On();
			}
			else
			{
				sortButtons[i].Off();
			}
			
			if (sort.Place == SortUtility.SortPlace.SelectGvmMember && IsGvmIgnoreType(type))
			{
				DisableButton(sortButtons[i]);
			}
		}

		// None has no grid slot and is shown by the separate buttonNone.
		if (sortType == SortUtility.SortType.None)
		{
			buttonNone.On();
		}
		else
		{
			buttonNone.Off();
		}

		// Greying the None button at depth 0 stops the first custom level from being set to None
		// from this dialog.
		if (depth == 0 && buttonNone != null)
		{
			DisableButton(buttonNone);
		}
		
		// Sets the initial apply state. Because sortType was just read from the model, the apply
		// button starts disabled.
		OnButtonChanged();
	}

	/// <summary>
	/// Besides the main setup, this shows the priority sprite and spaces the three top buttons at x
	/// = -170, 0 and 170, so priorityObj must exist in album layouts.
	/// </summary>
	private void AlbumMainSetup()
	{
		depth = -1;

		sortType = sort.SortType;
		SetCustomButtonActive(sort.IsCustomSort);
		SetFilterButtonActive(sort.FilterActive);
		SetPriorityButtonActive(sort.PriorityActive);

		// 位置調整
		var customTr = customObj.transform.localPosition;
		customTr.x = -170.0f;
		customObj.transform.localPosition = customTr;
		
		var filterTr = filterObj.transform.localPosition;
		filterTr.x = 0;
		filterObj.transform.localPosition = filterTr;
		
		var priorityTr = priorityObj.transform.localPosition;
		priorityTr.x = 170.0f;
		priorityObj.transform.localPosition = priorityTr;
		
		for (int i = 0, max = sortObjs.Length; i < max; i++)
		{
			if (i < AlbumButtonTypes.Length)
			{
				SortUtility.SortType type = AlbumButtonTypes[i];

				sortLabels[i].text = SortUtility.GetSortButtonLabel(type);
				sortLabels[i].Commit();
			
				sortButtons[i].Index = (int)type;
				if (sortType == type)
				{
					sortButtons[i].On();
				}
				else
				{
					sortButtons[i].Off();
				}
			}
			else
			{
				sortObjs[i].SetActive(false);
			}
		}

		// Rows hold three buttons and the grid allows four. With 9 album types, y = (9+2)/3 = 3
		// rows and emptyY = 1, so the dialog shrinks by 95 units.
		if (AlbumButtonTypes.Length < sortObjs.Length)
		{
			int maxY = 4;
			int y = (AlbumButtonTypes.Length + 2) / 3;
			int emptyY = maxY - y;
			if (0 < emptyY)
			{
				elasticCtr.AddY(-95.0f * emptyY);
			}
		}

	}
	/// <summary>
	/// Like AlbumMainSetup's grid, but the None button is moved into the first unused slot so it
	/// joins the grid.
	/// </summary>
	private void AlbumCustomSetup(int _depth)
	{
		depth = _depth;

		sortType = sort.GetCustomSortType(depth);

		for (int i = 0, max = sortObjs.Length; i < max; i++)
		{
			if (i < AlbumButtonTypes.Length)
			{
				SortUtility.SortType type = AlbumButtonTypes[i];
				
				sortLabels[i].text = SortUtility.GetSortButtonLabel(type);
				sortLabels[i].Commit();
			
				sortButtons[i].Index = (int)type;
				if (sortType == type)
				{
					sortButtons[i].On();
				}
				else
				{
					sortButtons[i].Off();
				}
			}
			else
			{
				sortObjs[i].SetActive(false);
			}
		}
		
		if (AlbumButtonTypes.Length < sortObjs.Length)
		{
			// Index AlbumButtonTypes.Length (9) is the first hidden slot, and the None button
			// takes its position.
			buttonNoneObj.transform.localPosition = sortObjs[AlbumButtonTypes.Length].transform.localPosition;
			int maxY = 5;
			// The None button adds one cell and the grid allows five rows. For example, 10 cells
			// give (10+2)/3 = 4 rows, emptyY = 1, and a 95-unit shrink.
			int y = (AlbumButtonTypes.Length + 1 + 2) / 3;
			int emptyY = maxY - y;
			if (0 < emptyY)
			{
				elasticCtr.AddY(-95.0f * emptyY);
			}
		}
		
		if (sortType == SortUtility.SortType.None)
		{
			buttonNone.On();
		}
		else
		{
			buttonNone.Off();
		}

		if (depth == 0 && buttonNone != null)
		{
			DisableButton(buttonNone);
		}
		
		OnButtonChanged();
	}

	/// <summary>
	/// index is a SortType value as an int, matching the Index given to each grid button. An
	/// unchanged value returns early, so OnButtonChanged does not run. A type missing from the
	/// current list resolves to slot 0 in GetButtonIndex, so slot 0 is toggled in that case.
	/// </summary>
	private void SortMessage(int index)
	{
		if ((int)sortType == index)
		{
			return;
		}

		// 変更前のボタンを元に戻す
		if (sortType == SortUtility.SortType.Custom)
		{
			SetCustomButtonActive(false);
		}
		else if (sortType == SortUtility.SortType.None)
		{
			buttonNone.Off();
		}
		else
		{
			int beforeIndex = GetButtonIndex(sortType);
			sortButtons[beforeIndex].Off();
		}

		// 種別ごとに対応するボタンをon
		if (index == (int) SortUtility.SortType.Custom)
		{
			SetCustomButtonActive(true);
		}
		else
		if (index == (int) SortUtility.SortType.None)
		{
			buttonNone.On();
		}
		else
		{
			int afterIndex = GetButtonIndex((SortUtility.SortType) index);
			sortButtons[afterIndex].On();
		}
		
		// sortType is updated only after the old control is turned off, because that step needs
		// the old value.
		sortType = (SortUtility.SortType) index;
		
		OnButtonChanged();
	}

	/// <summary>
	/// Called only from ReceivedMessage. A negative depth writes the main SortType; otherwise the
	/// value goes to that custom level.
	/// </summary>
	private void Save()
	{
		if (depth < 0)
		{
			sort.SortType = sortType;
		}
		else
		{
			sort.SetCustomSortType(depth, sortType);
		}
	}
	
	/// <summary>
	/// These three types are greyed out when the place is SelectGvmMember.
	/// </summary>
	private bool IsGvmIgnoreType(SortUtility.SortType sortType)
	{
		return sortType == SortUtility.SortType.Uid || sortType == SortUtility.SortType.Fav || sortType == SortUtility.SortType.Skill;
	}
	
	private void SetCustomButtonActive(bool active)
	{
		customSprite.SetSprite(active ? "filter_b01b" : "filter_b01" );
	}

	private void SetFilterButtonActive(bool active)
	{
		filterSprite.SetSprite(active ? "filter_b02b" : "filter_b02" );
	}

	private void SetPriorityButtonActive(bool active)
	{
		// The inactive sprite here is "filter_b03a", unlike the other two pairs.
		prioritySprite.SetSprite(active ? "filter_b03b" : "filter_b03a" );
	}

	/// <summary>
	/// Sets Disable and tints every child sprite and text mesh to grey (128,128,128) at full alpha.
	/// Nothing in this class restores the colour.
	/// </summary>
	private void DisableButton(tk2dUIButton button)
	{
		button.Disable = true;
		var buttonSprites = button.GetComponentsInChildren<tk2dBaseSprite>();
		if (buttonSprites != null)
		{
			for (int i = 0, max = buttonSprites.Length; i < max; i++)
			{
				buttonSprites[i].color = new Color32(128, 128, 128, 255);
			}
		}
		
		var buttonLabel = button.GetComponentsInChildren<tk2dTextMesh>();
		if (buttonLabel != null)
		{
			for (int i = 0, max = buttonLabel.Length; i < max; i++)
			{
				buttonLabel[i].color = new Color32(128, 128, 128, 255);
			}
		}
	}

	/// <summary>
	/// Album gets AlbumButtonTypes; every other place, including Default, gets DefaultButtonTypes.
	/// </summary>
	private SortUtility.SortType[] GetButtonTypes(SortUtility.SortPlace place)
	{
		if (place == SortUtility.SortPlace.Album)
		{
			return AlbumButtonTypes;
		}
		return DefaultButtonTypes;
	}
	private SortUtility.SortType[] GetButtonTypes()
	{
		return GetButtonTypes(Place);
	}
	
	/// <summary>
	/// A linear search that returns 0 on no match, so a miss cannot be told apart from the first
	/// slot.
	/// </summary>
	private int GetButtonIndex(SortUtility.SortType sortType_)
	{
		var buttons = GetButtonTypes();
		for (int i = 0, max = buttons.Length; i < max; i++)
		{
			if (buttons[i] == sortType_)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Applies only to custom levels. The apply button stays disabled while the selection equals
	/// the stored type for this depth, and enables once it differs.
	/// </summary>
	private void OnButtonChanged()
	{
		if (applyButton == null)
		{
			return;
		}
		if (depth == -1)
		{
			return;
		}
		applyButton.Disable = (sortType == sort.GetCustomSortType(depth));
	}
}
