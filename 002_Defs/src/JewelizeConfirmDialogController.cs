/*
 * Shows a confirmation dialog for turning units into jewels, with caution lines, a grid of the
 * chosen units, an arrow and a scrolling list of the resulting jewels. Setup lays out the sections
 * from top to bottom and adds each section's height to offsetY. It sizes the scroll view to fit
 * the visible screen and grows the elastic layout by the total. When the dialog is shown, OnShowed
 * fills and sorts the jewel list. Status bar or screen size events only set a flag, and Update
 * then runs SetFit, which resizes the scroll view by the height difference and moves the list
 * camera to follow the anchor.
 */
using System.Collections.Generic;
using UnityEngine;

// 宝石化確認ダイアログ
public class JewelizeConfirmDialogController : UIDialogViewController
{
	[SerializeField] private GameObject anchor;
	[SerializeField] private tk2dTextMesh titleText;
	[SerializeField] private tk2dTextMesh cautionLabel;
	[SerializeField] private tk2dSlicedSprite unitBg;
	[SerializeField] private UnitCellController unitCell;
	private UnitCellController[] unitCells;
	[SerializeField] private GameObject arrowObj;
	[SerializeField] private tk2dSlicedSprite scrollBg;
	[SerializeField] private tk2dTextMesh bodyLabel;
	[SerializeField] private tk2dTextMesh yesButtonLabel;
	[SerializeField] private tk2dTextMesh noButtonLabel;
	[SerializeField] private GameObject scrollViewObj;
	private UIScrollViewController mScrollController;
	private UIElasticController elasticCtl;
	private UIAnchorFitController anchorFit;

	/// <summary>
	/// The unit list is kept as passed in, and its elements are not copied.
	/// </summary>
	private IList<UnitModel> units;
	private List<JewelModel> jewels;
	private bool requestSetFit;
	/// <summary>
	/// Running height added below the base layout: Setup builds it up section by section, and
	/// SetFit changes it by the scroll view delta.
	/// </summary>
	private float offsetY;
	/// <summary>
	/// Height needed to show every jewel row, which caps the scroll view in both Setup and SetFit.
	/// </summary>
	private float scrollViewHeightMax;
	private float prevScrollViewHeight;	// 前回設定したScrollViewの高さ
	private float prevCenterY;	// 前回設定したCenterのY座標

	#region #define

	/// <summary>
	/// Height of the dialog outside the offsetY sections; it is subtracted from the visible height
	/// when the scroll view is sized.
	/// </summary>
	private const float DefaultHeight = 301;
	private const int UnitMaxNumInLine = 5;
	private const float UnitDistanceIntervalX = 110;
	private const float UnitDistanceIntervalY = 110;
	private const float DefaultScrollViewHeight = 124;
	private const float UnitBgMarginY = 7;
	private const float ArrowHeight = 34;

	#endregion // #define

	public void Setup(IList<UnitModel> units_)
	{
		this.units = units_;

		// Reset here because every section below adds to offsetY.
		this.offsetY = 0;

		var sb = StringUtility.sb;
		sb.Length = 0;

		// 注意文言の設定
		var caution = UnitUtility.GetJewelizeCaution(units);
		if ((caution & JewelizeCaution.SoulUnit) != 0)
		{
			sb.Append(StringUtility.Dialogs.JewelizeConfirmDialog.CautionSoulUnit);
		}
		if ((caution & JewelizeCaution.SellUnit) != 0)
		{
			if (0 < sb.Length)
			{
				sb.Append("\n");
			}
			sb.Append(StringUtility.Dialogs.JewelizeConfirmDialog.CautionSellUnit);
		}
		if ((caution & JewelizeCaution.LeveledUnit) != 0)
		{
			if (0 < sb.Length)
			{
				sb.Append("\n");
			}
			sb.Append(StringUtility.Dialogs.JewelizeConfirmDialog.CautionLeveledUnit);
		}
		if ((caution & JewelizeCaution.SkillUnit) != 0)
		{
			if (0 < sb.Length)
			{
				sb.Append("\n");
			}
			sb.Append(StringUtility.Dialogs.JewelizeConfirmDialog.CautionSkillUnit);
		}
		if ((caution & JewelizeCaution.SkillEggUnit) != 0)
		{
			if (0 < sb.Length)
			{
				sb.Append("\n");
			}
			sb.Append(StringUtility.Dialogs.JewelizeConfirmDialog.CautionSkillEggUnit);
		}

		if (0 < sb.Length)
		{
			UnityUtility.SetText(this.cautionLabel, sb.ToString());
			// The caution label's height moves all later sections down.
			this.offsetY += Mathf.Abs(this.cautionLabel.GetCustomMeshDimensionsForString(this.cautionLabel.text).y);
		}

		// 宝石化する素材の背景画像の設定
		{
			this.unitBg.transform.AddLocalPositionY(-this.offsetY);

			// Rounds up to whole rows, so 7 units give (7 + 4) / 5 = 2 rows and the background
			// grows by 110 for the second row.
			int lineNum = (units.Count + JewelizeConfirmDialogController.UnitMaxNumInLine - 1) / JewelizeConfirmDialogController.UnitMaxNumInLine;
			if (2 <= lineNum)
			{
				// 2行目以降の背景拡張
				Vector2 dimension = this.unitBg.dimensions;
				dimension.y += JewelizeConfirmDialogController.UnitDistanceIntervalY * (lineNum - 1);
				this.unitBg.dimensions = dimension;
			}

			// A 4-unit gap is left below the unit background.
			this.offsetY += this.unitBg.dimensions.y + 4;
		}

		// UnitCell
		Vector3 cellLocalPosition = this.unitCell.transform.localPosition;
		// The array has one entry per unit, and slot 0 reuses the placed template cell, so at
		// least one unit is expected.
		this.unitCells = new UnitCellController[this.units.Count];
		this.unitCells[0] = this.unitCell;
		for (int i = 1; i < this.unitCells.Length; i++)
		{
			// Clones share the template's parent so that they are laid out in the same local
			// space.
			var unitObj = GameObject.Instantiate(this.unitCell.gameObject);
			unitObj.transform.parent = this.unitCell.transform.parent;
			this.unitCells[i] = unitObj.GetComponent<UnitCellController>();
		}
		for (int i = 0; i < this.units.Count; i++)
		{
			this.unitCells[i].Setup(this.units[i], true);
			// Positions are computed from the template's position, captured before any cell was
			// moved, so each cell's slot depends only on its index and the total count.
			this.unitCells[i].gameObject.transform.localPosition = MenuUtility.GetUpperCenterLayoutPosition(
				i,
				this.units.Count,
				cellLocalPosition,
				JewelizeConfirmDialogController.UnitMaxNumInLine,
				JewelizeConfirmDialogController.UnitDistanceIntervalX,
				JewelizeConfirmDialogController.UnitDistanceIntervalY);
		}

		// ArrowImage
		Transform arrowTransform = this.arrowObj.transform;
		arrowTransform.AddLocalPositionY(-this.offsetY);
		this.offsetY += JewelizeConfirmDialogController.ArrowHeight;

		// SlicedBgを登録用sliced背景ScrollViewを作る
		// UnitDetailScrollViewを参考にする
		this.jewels = UnitUtility.JewelizeUnits(this.units);

		// ScrollViewの上限を制限する
		int lineNum2 = (this.jewels.Count + JewelizeConfirmDialogController.UnitMaxNumInLine - 1) / JewelizeConfirmDialogController.UnitMaxNumInLine;
		// For example, 6 jewels give 2 rows, so the maximum is 2 * 110 + 14 = 234.
		this.scrollViewHeightMax = lineNum2 * JewelizeConfirmDialogController.UnitDistanceIntervalY + 14;	// 背景の上下マージン分

		// スクロールビュー高さの自動調整
		var scaledScreen = GameManager.Instance.GetScaledScreen();
		var scaledMarginTop = GameManager.Instance.GetScaledMarginTop();
		var scaledMarginBottom = GameManager.Instance.GetScaledMarginBottom();
		var visibleHeight = scaledScreen.y - scaledMarginTop - scaledMarginBottom;
		// The height is whatever space is left, capped at the maximum. For example, a visible
		// height of 1000 with offsetY 200 leaves 1000 - 200 - 301 = 499, which is capped to 234.
		var scrollViewHeight = Mathf.Min(this.scrollViewHeightMax, visibleHeight - this.offsetY - DefaultHeight);

		// These two values are the baselines that SetFit compares against to find how much to
		// change.
		this.prevScrollViewHeight = scrollViewHeight;

		this.prevCenterY = this.anchor.transform.localPosition.y;

		this.scrollBg.transform.AddLocalPositionY(-this.offsetY);

		// individual = falseでスプライトは共通なのでまとめて行う
		this.scrollBg.dimensions = new Vector2(this.scrollBg.dimensions.x, Mathf.Ceil(scrollViewHeight));
		// Moves the scroll view down by half its height, so its top edge stays at the current
		// offset.
		this.mScrollController.transform.AddLocalPositionY(-scrollViewHeight / 2);
		var tk2dListCamera = this.mScrollController.Tk2dListCamera;
		var boxCollider = this.mScrollController.SelectViewCollider;
		var colliderSize = boxCollider.size;
		colliderSize.y = scrollViewHeight;
		boxCollider.size = colliderSize;

		float y = (-this.offsetY - scaledMarginTop + scaledMarginBottom + 66) / 4;
		this.mScrollController.SetListCameraRect(550, Mathf.Floor(scrollViewHeight), 0, y, null);	// 上下1/4余白を持たせて画面中央に配置する座標

		// 124px以上時にスクロールビューを上部から出現させる
		if (DefaultScrollViewHeight < scrollViewHeight)
		{
			// Shifts the list camera by the excess over 124; for example, a height of 234 shifts
			// it by -110.
			this.mScrollController.AddListCameraTopPosition(-(scrollViewHeight - DefaultScrollViewHeight));
		}

		// offsetY now includes the scroll view, which is why SetFit adds prevScrollViewHeight back
		// when it recomputes the height.
		this.offsetY += scrollViewHeight;

		// Elastic
		this.elasticCtl.AddY(offsetY);
	}

	protected override void Start()
	{
		base.Start();

		UnityUtility.SetText(this.titleText, StringUtility.Dialogs.JewelizeConfirmDialog.Title);
		UnityUtility.SetText(this.bodyLabel, StringUtility.Dialogs.JewelizeConfirmDialog.Body);
		UnityUtility.SetText(this.yesButtonLabel, StringUtility.Dialogs.JewelizeConfirmDialog.Jewelize);
		UnityUtility.SetText(this.noButtonLabel, StringUtility.BACK);

		// The list is filled only once the dialog has been shown, through OnShowed.
		this.ShowedEvent += this.OnShowed;
	}

	public override void Hide(bool animated = true)
	{
		base.Hide(animated);

		// The scroll controller is disposed after the base hide has been started.
		this.mScrollController.Dispose();
	}

	protected override void Update()
	{
		base.Update();

		//　カットインが再生中の場合、入力を受け付けない
		if (IsAnimating)
		{
			return;
		}

		// Fitting waits until no animation is playing; the flag stays set until then, and several
		// events in one frame lead to a single refit.
		if (this.requestSetFit)
		{
			this.requestSetFit = false;
			this.SetFit();
		}
	}

	void Awake()
	{
		this.mScrollController = this.scrollViewObj.GetComponent<UIScrollViewController>();
		this.elasticCtl = this.GetComponent<UIElasticController>();
		this.anchorFit = this.anchor.GetComponent<UIAnchorFitController>();
	}

	void OnEnable()
	{
		DeviceUtility.OnStatusBarChanged += this.RequestSetFit;
		// Skips subscribing to the screen-size event when no GameManager instance exists.
		if (!GameManager.IsNullInstance)
		{
			GameManager.Instance.OnScreenSizeChanged += this.RequestSetFit;
		}
	}

	void OnDisable()
	{
		if (UnityUtility.IsQuitting)	// 終了処理中の場合、破棄済みのGameManager.Instanceを呼ばないように、以下の処理を呼ばない
		{
			return;
		}
		DeviceUtility.OnStatusBarChanged -= this.RequestSetFit;
		GameManager.Instance.OnScreenSizeChanged -= this.RequestSetFit;
	}

	void TopMessage(GameObject arg1)
	{
	}

	private void OnShowed(UIDialogViewController ctrl)
	{
		// Uses the jewels built in Setup, so Setup must run before the dialog is shown.
		this.mScrollController.Initialize(true);

		// ジュエルのScrollLIST
		for (int i = 0; i < jewels.Count; i++)
		{
			var model = jewels[i];
			var cell = this.CreateJewelCell(model);
			this.mScrollController.AddCell(cell);
		}

		// Sorting runs once, after every cell has been added.
		this.mScrollController.Sort(SortUtility.jewelSorter);
	}

	private void RecievedCellMessage()
	{
	}

	private JewelCellModel CreateJewelCell(JewelModel model)
	{
		var cell = new JewelCellModel();
		cell.Setup(model, this.gameObject);
		return cell;
	}

	private void RequestSetFit()
	{
		this.requestSetFit = true;
	}

	// 外部要因で下部UIの表示状態が変わった時のためにフィットする
	private void SetFit()
	{
		// スクロールビュー高さの自動調整
		var scaledScreen = GameManager.Instance.GetScaledScreen();
		var scaledMarginTop = GameManager.Instance.GetScaledMarginTop();
		var scaledMarginBottom = GameManager.Instance.GetScaledMarginBottom();
		var visibleHeight = scaledScreen.y - scaledMarginTop - scaledMarginBottom;
		// The previous scroll view height is added back because offsetY already contains it. For
		// example, with offsetY 699 and a previous height of 398, the visible height dropping from
		// 1000 to 900 gives 900 - 699 + 398 - 301 = 298, which is a delta of -100.
		var scrollViewHeight = Mathf.Min(this.scrollViewHeightMax, visibleHeight - this.offsetY + prevScrollViewHeight - JewelizeConfirmDialogController.DefaultHeight);
		var deltaScrollViewHeight = scrollViewHeight - this.prevScrollViewHeight;

		// When the height has not changed, nothing is resized, but the anchor is still checked
		// below.
		if (!Mathf.Approximately(deltaScrollViewHeight, 0))
		{
			// ScrollViewの高さを変更する
			this.prevScrollViewHeight = scrollViewHeight;

			// 各UIの位置を補正する
			this.offsetY += deltaScrollViewHeight;

			// Navigation背景
			this.scrollBg.dimensions = new Vector2(this.scrollBg.dimensions.x, this.scrollBg.dimensions.y + deltaScrollViewHeight);

			// ScrollView
			this.mScrollController.Tk2dListCamera.AddForceResolution(0, deltaScrollViewHeight);

			var colliderSize = this.mScrollController.SelectViewCollider.size;
			colliderSize.y += deltaScrollViewHeight;
			this.mScrollController.SelectViewCollider.size = colliderSize;
			this.mScrollController.SelectViewCollider.transform.AddLocalPositionY(-deltaScrollViewHeight / 2);	// BoxColliderの下辺が回転軸なので中央は高さの半分

			this.mScrollController.AddListCameraTopPosition(-deltaScrollViewHeight);

			// Element
			this.elasticCtl.AddY(deltaScrollViewHeight);
		}

		// AnchorFitの位置を変更する
		this.anchorFit.Reset();

		// Center
		float deltaCenterY = this.anchor.transform.localPosition.y - this.prevCenterY;
		if (!Mathf.Approximately(deltaCenterY, 0))
		{
			this.prevCenterY = this.anchor.transform.localPosition.y;

			this.mScrollController.Tk2dListCamera.AddOffset(0, deltaCenterY);
		}
	}
}
