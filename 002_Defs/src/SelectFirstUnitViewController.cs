/*
 * Runs a three-slot carousel on which the player picks a first unit. Start builds one UnitModel
 * per fixed id, and SetUnit fills the stat panel and unit animation for a given attribute. Touch
 * handlers record timed positions. On release, a quick short tap on a side unit rotates the
 * carousel and a tap on the centre unit opens a confirm dialog; a fast horizontal swipe also
 * rotates it. OnChange starts the three unit moves, and ChangeFinish, called back when the centre
 * unit's move ends, swaps the slot references and refreshes the panel. isLock blocks touches
 * during rotations and dialogs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectFirstUnitViewController : MonoBehaviour
{
	public GameObject[] bgObjs;
	public GameObject centerUnitObj;
	public GameObject leftUnitObj;
	public GameObject rightUnitObj;
	public Camera targetCamera;
	public GameObject OkButtonObj;
	public GameObject AttrObj;
	public GameObject nameObj;
	public GameObject lvObj;
	public GameObject costObj;
	public GameObject hpObj;
	public GameObject atkObj;
	public GameObject skillObj;
	public GameObject skillLvObj;
	public GameObject skillTurnObj;
	public GameObject skillExpObj;
	public GameObject lSkillObj;
	public GameObject lSkillExpObj;
	public GameObject unitAnimObj;
	public GameObject leftArrowObj;
	public GameObject rihtArrowObj;
	public Camera viewCamera;
	public GameObject barObj;
	private tk2dUIButton okButton;
	private tk2dSprite attrSprite;
	private UIShadowTextController nameText;
	private UIShadowTextController lvText;
	private UIShadowTextController costText;
	private UIShadowTextController hpText;
	private UIShadowTextController atkText;
	private UIShadowTextController skillText;
	private UIShadowTextController skillLvText;
	private UIShadowTextController skillTurnText;
	private UIShadowTextController skillExpText;
	private UIShadowTextController lSkillText;
	private UIShadowTextController lSkillExpText;
	private AttackArrowsController attackArrows;
	private tk2dUIButton leftArrowBtn;
	private tk2dUIButton rightArrowBtn;
	private GameObject unitAnim;
	/// <summary>
	/// Set through SetUp and invoked with the chosen attribute when the player answers yes, so
	/// SetUp must run before a unit can be confirmed.
	/// </summary>
	private Action<GameUtility.Attr> whenEnd;
	/// <summary>
	/// Indexed by (int)GameUtility.Attr in SetUnit and SelectUnit, so the order of ids must follow
	/// the attribute enum order.
	/// </summary>
	private UnitModel[] models;
	private int[] ids;
	private bool isChangeAnimation;
	private float animationTimer;
	private float animationTime = 0.3f;
	/// <summary>
	/// The arrows pulse outward for arrowAnimationTime, then rest for arrowIntervalTime;
	/// isArrowInterval is true while resting.
	/// </summary>
	private float arrowIntervalTime = 0.8f;
	private float arrowAnimationTimer;
	private float arrowAnimationTime = 0.2f;
	private float arrowMoveLen = 10f;
	private bool isArrowInterval = true;
	/// <summary>
	/// Guard set for the duration of each touch handler and cleared in its finally block, so a
	/// nested call returns at once.
	/// </summary>
	private bool isTouching;
	/// <summary>
	/// Set while a rotation or the confirm dialog is in progress; every touch handler returns early
	/// while it is true.
	/// </summary>
	private bool isLock;
	/// <summary>
	/// Unit whose collider was hit at touch-down, or null; it is cleared when the touch ends.
	/// </summary>
	private SelectFirstUnitController tapUnit;
	/// <summary>
	/// A swipe counts if a sample taken at most flickSpeed seconds before release lies at least
	/// flickLength away horizontally, and farther horizontally than vertically.
	/// </summary>
	public float flickSpeed = 0.3f;
	public float flickLength = 40f;
	private SelectFirstUnitViewController.TouchData firstData;
	/// <summary>
	/// A tap needs release within tapSpeed seconds of touch-down and a move shorter than tapLength.
	/// </summary>
	public float tapSpeed = 0.2f;
	public float tapLength = 10f;
	/// <summary>
	/// Samples of the current touch, newest on top, so the end handler walks backward in time.
	/// </summary>
	private Stack<SelectFirstUnitViewController.TouchData> touchStack = new Stack<SelectFirstUnitViewController.TouchData>();
	private bool arrowDisable;

	/// <summary>
	/// Each serialized object must carry the component fetched here; the attack arrows are searched
	/// for among the children of unitAnimObj.
	/// </summary>
	private void Awake()
	{
		this.okButton = this.OkButtonObj.GetComponent<tk2dUIButton>();
		this.attrSprite = this.AttrObj.GetComponent<tk2dSprite>();
		this.nameText = this.nameObj.GetComponent<UIShadowTextController>();
		this.lvText = this.lvObj.GetComponent<UIShadowTextController>();
		this.costText = this.costObj.GetComponent<UIShadowTextController>();
		this.hpText = this.hpObj.GetComponent<UIShadowTextController>();
		this.atkText = this.atkObj.GetComponent<UIShadowTextController>();
		this.skillText = this.skillObj.GetComponent<UIShadowTextController>();
		this.skillLvText = this.skillLvObj.GetComponent<UIShadowTextController>();
		this.skillTurnText = this.skillTurnObj.GetComponent<UIShadowTextController>();
		this.lSkillText = this.lSkillObj.GetComponent<UIShadowTextController>();
		this.skillExpText = this.skillExpObj.GetComponent<UIShadowTextController>();
		this.lSkillExpText = this.lSkillExpObj.GetComponent<UIShadowTextController>();
		this.leftArrowBtn = this.leftArrowObj.GetComponent<tk2dUIButton>();
		this.rightArrowBtn = this.rihtArrowObj.GetComponent<tk2dUIButton>();
		this.attackArrows = this.unitAnimObj.GetComponentInChildren<AttackArrowsController>();
	}

	public void SetUp(Action<GameUtility.Attr> _whenEnd)
	{
		this.whenEnd = _whenEnd;
	}

	private void Start()
	{
		// Position i must hold the unit whose attribute casts to i.
		this.ids = new int[]
		{
			3000003,
			3000006,
			3000009
		};
		this.models = new UnitModel[this.ids.Length];
		for (int i = 0; i < this.ids.Length; i++)
		{
			int unitId = this.ids[i];
			this.models[i] = UnitModel.GetUnitModel(unitId, i, 1, 1, 0, 0, 0, null, null, 0, null, false);
		}
		this.SetUnit(GameUtility.Attr.Fire);
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		this.ChangeAnimation(deltaTime);
		this.ArrowAnimation(deltaTime);
	}

	/// <summary>
	/// Does nothing unless OnChange has set isChangeAnimation.
	/// </summary>
	private void ChangeAnimation(float deltaTime)
	{
		if (!this.isChangeAnimation)
		{
			return;
		}
		this.animationTimer += deltaTime;
		if (this.animationTimer < this.animationTime)
		{
			// The sine goes 0 → 1 → 0 over
			// animationTime, so the bar tilts out and back. For example, at 0.15 of 0.3 s it is
			// sin(90°) = 1, giving z = -7.
			float wave = Mathf.Sin(180f * this.animationTimer / this.animationTime * Mathf.Deg2Rad);
			float z = Mathf.Lerp(0f, -7f, wave);
			this.barObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, z));
		}
		else
		{
			// Once the time is up, the bar is straightened and the flag is cleared, so the tilt
			// runs once per rotation.
			this.barObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			this.animationTimer = 0f;
			this.isChangeAnimation = false;
		}
	}

	/// <summary>
	/// The pause applies only in the rest phase, so a pulse already under way finishes even if the
	/// arrows are disabled or a dialog opens; the timer does not advance while paused.
	/// </summary>
	private void ArrowAnimation(float deltaTime)
	{
		if ((this.ArrowDisable || DialogManager.Instance.IsShowDialog) && this.isArrowInterval)
		{
			return;
		}
		this.arrowAnimationTimer += deltaTime;
		if (!this.isArrowInterval)
		{
			if (this.arrowAnimationTimer < this.arrowAnimationTime)
			{
				// Same sine shape as the bar tilt: at 0.1 of 0.2 s the offset is the full
				// arrowMoveLen of 10, putting the arrows at x = -10 and x = 10.
				float wave = Mathf.Sin(180f * this.arrowAnimationTimer / this.arrowAnimationTime * Mathf.Deg2Rad);
				float offset = Mathf.Lerp(0f, this.arrowMoveLen, wave);
				this.leftArrowObj.transform.localPosition = new Vector3(-offset, 0f, 0f);
				this.rihtArrowObj.transform.localPosition = new Vector3(offset, 0f, 0f);
			}
			else
			{
				this.leftArrowObj.transform.localPosition = Vector3.one;
				this.rihtArrowObj.transform.localPosition = Vector3.one;
				this.arrowAnimationTimer = 0f;
				this.isArrowInterval = true;
			}
		}
		else if (this.arrowAnimationTimer > this.arrowIntervalTime)
		{
			this.arrowAnimationTimer = 0f;
			this.isArrowInterval = false;
		}
	}

	/// <summary>
	/// Fills every panel text from the model for attr, then replaces the unit animation; the
	/// previous one is destroyed first so only one exists under unitAnimObj.
	/// </summary>
	private void SetUnit(GameUtility.Attr attr)
	{
		UnitModel unitModel = this.models[(int)attr];
		this.nameText.Text = unitModel.Name;
		CoreUnitModel.SetAttr(this.attrSprite, attr);
		this.lvText.Text = "Lv1";
		this.costText.Text = UnityUtility.NumString(unitModel.Cost);
		this.hpText.Text = unitModel.Hp.ToString();
		// With bonus attacks, the second format shows the combined count; for example, AtkCnt 2
		// and PlusAtkCnt 1 print 3.
		if (unitModel.PlusAtkCnt > 0)
		{
			this.atkText.Text = string.Format(StringUtility.ATK_CNT_FORMAT02, unitModel.Atk, unitModel.AtkCnt + unitModel.PlusAtkCnt);
		}
		else
		{
			this.atkText.Text = string.Format(StringUtility.ATK_CNT_FORMAT01, unitModel.Atk, unitModel.AtkCnt);
		}
		this.skillText.Text = unitModel.SkillName;
		this.skillLvText.Text = "Lv1/" + UnityUtility.NumString(unitModel.MaxSLv);
		this.skillTurnText.Text = "ターン" + UnityUtility.NumString(unitModel.SkillTurn);
		this.skillExpText.Text = unitModel.SkillComment;
		this.lSkillText.Text = unitModel.LSkillName;
		this.lSkillExpText.Text = unitModel.LSkillComment;
		this.attackArrows.Setup(unitModel);
		if (this.unitAnim != null)
		{
			UnitFactory.Instance.DestroyUnitAnim(this.unitAnim);
		}
		this.unitAnim = UnitFactory.Instance.CreateUnitAnim(this.ids[(int)attr], true, this.unitAnimObj, 1f);
	}

	/// <summary>
	/// The index is ignored; whichever unit currently sits in the centre slot is offered.
	/// </summary>
	private void OkMessage(int index)
	{
		SelectFirstUnitController centerUnit = this.centerUnitObj.GetComponent<SelectFirstUnitController>();
		this.SelectUnit(centerUnit.Attr);
	}

	/// <summary>
	/// Locks input before the dialog opens. The yes branch passes attr to whenEnd and leaves the
	/// lock set; the no branch unlocks.
	/// </summary>
	private void SelectUnit(GameUtility.Attr attr)
	{
		UnitModel m = this.models[(int)attr];
		this.OnLock();
		DialogManager.Instance.ShowSelectUnitDialog(m.Id, string.Format(StringUtility.Tutorial.TUTORIAL_SELECT_UNIT_MESSAGE, m.Name), StringUtility.YES, StringUtility.NO, delegate
		{
			this.whenEnd(attr);
		}, delegate
		{
			this.OffLock();
		}, false);
	}

	/// <summary>
	/// Index 0 rotates with isLeft true; any other index rotates with isLeft false.
	/// </summary>
	private void selectedArrow(int index)
	{
		if (index == 0)
		{
			this.OnChange(true);
		}
		else
		{
			this.OnChange(false);
		}
	}

	public void OnLock()
	{
		this.isLock = true;
	}

	/// <summary>
	/// The lock clears itself 0.2 s later through Invoke on OffLock by name.
	/// </summary>
	private void OnShortLock()
	{
		this.isLock = true;
		base.Invoke("OffLock", 0.2f);
	}

	public void OffLock()
	{
		this.isLock = false;
	}

	/// <summary>
	/// isLock stays set until the scheduled call runs after delayTime.
	/// </summary>
	private void OffLock(float delayTime)
	{
		base.Invoke("OffLock", delayTime);
	}

	/// <summary>
	/// The subscriptions pair with OnDisable, so the screen gets touches only while enabled.
	/// </summary>
	private void OnEnable()
	{
		BriterenInputManager.inputTouchDownEvent += this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent += this.inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent += this.inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += this.inputTouchCancelEvent;
	}

	private void OnDisable()
	{
		BriterenInputManager.inputTouchDownEvent -= this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent -= this.inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent -= this.inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= this.inputTouchCancelEvent;
	}

	private Vector3 convertWorldPosition(Vector3 pos)
	{
		return pos;
	}

	private void inputTouchDownEvent(Vector2 pos)
	{
		if (this.isTouching || this.isLock)
		{
			return;
		}
		this.isTouching = true;
		try
		{
			// The ray is built from TouchUtility.GetPosition(), not from pos, and reaches 1000
			// units; a hit without SelectFirstUnitController leaves tapUnit null.
			Ray ray = this.viewCamera.ScreenPointToRay(TouchUtility.GetPosition());
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit, 1000f))
			{
				this.tapUnit = raycastHit.collider.gameObject.GetComponent<SelectFirstUnitController>();
			}
			else
			{
				this.tapUnit = null;
			}
			// A new touch discards old samples; its first sample is also kept in firstData for the
			// tap test.
			this.touchStack.Clear();
			SelectFirstUnitViewController.TouchData item = new SelectFirstUnitViewController.TouchData(pos, Time.time);
			this.firstData = item;
			this.touchStack.Push(item);
		}
		finally
		{
			this.isTouching = false;
		}
	}

	private void inputTouchMoveEvent(Vector2 pos)
	{
		if (this.isTouching || this.isLock)
		{
			return;
		}
		this.isTouching = true;
		try
		{
			SelectFirstUnitViewController.TouchData item = new SelectFirstUnitViewController.TouchData(pos, Time.time);
			this.touchStack.Push(item);
		}
		finally
		{
			this.isTouching = false;
		}
	}

	/// <summary>
	/// Release and cancel end the gesture in the same way.
	/// </summary>
	private void inputTouchUpEvent(Vector2 pos)
	{
		this.inputTouchEnd(pos);
	}

	private void inputTouchCancelEvent(Vector2 pos)
	{
		this.inputTouchEnd(pos);
	}

	/// <summary>
	/// Checks for a tap first and falls back to the swipe test when the tap conditions fail.
	/// </summary>
	private void inputTouchEnd(Vector2 pos)
	{
		if (this.isTouching || this.isLock)
		{
			return;
		}
		this.isTouching = true;
		try
		{
			Vector2 pos2 = pos;
			float time = Time.time;
			if (time - this.firstData.time < this.tapSpeed && this.tapUnit != null)
			{
				float distance = Vector2.Distance(pos2, this.firstData.pos);
				if (distance < this.tapLength)
				{
					SoundManager.Instance.PlayOK();
					// The side is judged by local x: below -100 is the left slot and rotates with
					// isLeft false, above 100 rotates with isLeft true, and anything between is
					// the centre unit.
					if (this.tapUnit.gameObject.transform.localPosition.x < -100f)
					{
						this.OnChange(false);
					}
					else if (this.tapUnit.gameObject.transform.localPosition.x > 100f)
					{
						this.OnChange(true);
					}
					else
					{
						this.SelectUnit(this.tapUnit.Attr);
					}
					// The return still runs the finally block, which resets the touch state.
					return;
				}
			}
			// Stops at the first sample older than flickSpeed. For example, release at x 300 with
			// a sample 0.1 s earlier at x 240 gives moveX 60 ≥ 40; if moveY is smaller, this calls
			// OnChange(false), and a leftward swipe calls OnChange(true).
			while (this.touchStack.Count > 0)
			{
				SelectFirstUnitViewController.TouchData touchData = this.touchStack.Pop();
				if (time - touchData.time > this.flickSpeed)
				{
					break;
				}
				float moveY = Mathf.Abs(pos2.y - touchData.pos.y);
				float moveX = Mathf.Abs(pos2.x - touchData.pos.x);
				if (moveY > moveX || moveX < this.flickLength)
				{
					continue;
				}
				this.OnChange(pos2.x < touchData.pos.x);
				return;
			}
		}
		finally
		{
			// Runs on every exit, whether a tap, a swipe or no match.
			this.touchStack.Clear();
			this.tapUnit = null;
			this.isTouching = false;
		}
	}

	/// <summary>
	/// Locks input, disables the OK and arrow buttons and hides the backgrounds for the rotation.
	/// Row 0 (isLeft) sends the left unit to Right, the right unit to Center and the centre unit to
	/// Left; row 1 is the reverse. Only the centre unit's move gets a callback, so ChangeFinish
	/// waits for that move.
	/// </summary>
	private void OnChange(bool isLeft)
	{
		this.OnLock();
		this.okButton.Disable = true;
		this.ArrowDisable = true;
		GameObject[] array = this.bgObjs;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject bgObj = array[i];
			SelectFirstUnitBgController bg = bgObj.GetComponent<SelectFirstUnitBgController>();
			bg.Hide();
		}
		SelectFirstUnitController.Dir[,] targetDirs = new SelectFirstUnitController.Dir[,]
		{
			{
				SelectFirstUnitController.Dir.Right,
				SelectFirstUnitController.Dir.Center,
				SelectFirstUnitController.Dir.Left
			},
			{
				SelectFirstUnitController.Dir.Center,
				SelectFirstUnitController.Dir.Left,
				SelectFirstUnitController.Dir.Right
			}
		};
		int row = (!isLeft) ? 1 : 0;
		SelectFirstUnitController leftUnit = this.leftUnitObj.GetComponent<SelectFirstUnitController>();
		leftUnit.OnChange(targetDirs[row, 0], null);
		SelectFirstUnitController rightUnit = this.rightUnitObj.GetComponent<SelectFirstUnitController>();
		rightUnit.OnChange(targetDirs[row, 1], null);
		SelectFirstUnitController centerUnit = this.centerUnitObj.GetComponent<SelectFirstUnitController>();
		centerUnit.OnChange(targetDirs[row, 2], delegate
		{
			this.ChangeFinish(isLeft);
		});
		// Starts the bar tilt alongside the unit moves.
		this.animationTimer = 0f;
		this.isChangeAnimation = true;
	}

	/// <summary>
	/// Swaps the slot references to match the moves in OnChange; with isLeft, the old right unit
	/// becomes centre, the old left becomes right and the old centre becomes left.
	/// </summary>
	private void ChangeFinish(bool isLeft)
	{
		if (isLeft)
		{
			GameObject oldCenter = this.centerUnitObj;
			this.centerUnitObj = this.rightUnitObj;
			this.rightUnitObj = this.leftUnitObj;
			this.leftUnitObj = oldCenter;
		}
		else
		{
			GameObject oldCenter = this.centerUnitObj;
			this.centerUnitObj = this.leftUnitObj;
			this.leftUnitObj = this.rightUnitObj;
			this.rightUnitObj = oldCenter;
		}
		// Paired with bgObjs by index, so bgObjs may hold at most three entries. Index 0 is the
		// centre unit, whose attribute refreshes the panel.
		GameObject[] unitObjs = new GameObject[]
		{
			this.centerUnitObj,
			this.leftUnitObj,
			this.rightUnitObj
		};
		for (int i = 0; i < this.bgObjs.Length; i++)
		{
			SelectFirstUnitBgController bg = this.bgObjs[i].GetComponent<SelectFirstUnitBgController>();
			SelectFirstUnitController unit = unitObjs[i].GetComponent<SelectFirstUnitController>();
			bg.Show(unit.Attr, true);
			if (i == 0)
			{
				this.SetUnit(unit.Attr);
			}
		}
		this.okButton.Disable = false;
		this.ArrowDisable = false;
		// Input stays locked for 0.2 s after the buttons come back.
		this.OffLock(0.2f);
	}

	/// <summary>
	/// The setter keeps both arrow buttons in step with the flag that ArrowAnimation reads.
	/// </summary>
	private bool ArrowDisable
	{
		get
		{
			return this.arrowDisable;
		}
		set
		{
			this.arrowDisable = value;
			this.leftArrowBtn.Disable = value;
			this.rightArrowBtn.Disable = value;
		}
	}

	/// <summary>
	/// One touch sample: the position passed by the input event and the Time.time at which it
	/// arrived.
	/// </summary>
	private struct TouchData
	{
		public Vector2 pos;

		public float time;

		public TouchData(Vector2 _pos, float _time)
		{
			this.pos = _pos;
			this.time = _time;
		}
	}
}
