/*
 * One deck slot on the deck edit screen, linked to a UnitDeckCellModel from the unit list. While
 * linked, it sets that cell's decked and disabled flags. SetUnit swaps the link: it calls onUnlink
 * for the old reference, then marks the new one and calls onFill. Passing null hides the unit.
 * Update pulses the selection mark, scaled by the alpha given to SetAlpha. The perfect/assist mark
 * object is created the first time it is needed and reused after that.
 */
using UnityEngine;

/// <summary>
/// デッキ編成画面用デッキスロットコントローラ.
/// </summary>
public class UnitDeckSlotController : MonoBehaviour
{
	public int slot;

	[SerializeField] private GameObject unitObj;
	private UnitCellController unit;

	[SerializeField] private GameObject selectedMarkObj;
	private tk2dSlicedSprite selectedMark;

	[SerializeField] private GameObject labelObj;
	private tk2dTextMesh label;

	private UnitDeckCellModel reference;

	private float rad = 0;

	private System.Action<UnitDeckSlotController> onFill;
	private System.Action<UnitDeckSlotController> onUnlink;

	public bool Unit
	{
		get { return unitObj.activeSelf; }
		set { unitObj.SetActive(value); }
	}

	public bool SelectedMark
	{
		get { return selectedMarkObj.activeSelf; }
		set { selectedMarkObj.SetActive(value); rad = 0.0f; }
	}

	public tk2dTextMesh Label
	{ get { return label; } }

	public UnitDeckCellModel Reference
	{ get { return reference; } }

	public bool Filled
	{ get { return reference != null; } }

	public System.Action<UnitDeckSlotController> OnFill
	{ set { onFill = value; } }

	public System.Action<UnitDeckSlotController> OnUnlink
	{ set { onUnlink = value; } }

	void Awake()
	{
		this.unit = this.unitObj.GetComponent<UnitCellController>();

		selectedMarkObj.SetActive(false);
		this.selectedMark = selectedMarkObj.GetComponent<tk2dSlicedSprite>();

		this.label = labelObj.GetComponent<tk2dTextMesh>();
	}

	void Update()
	{
		if( SelectedMark )
		{
			// The pulse runs from 0.5 to 1.0 with a one-second period, since rad advances 2π per
			// second. It is then multiplied by alpha, so an alpha of 0.5 gives 0.25 to 0.5.
			float ret = Mathf.Cos( rad ) * 0.25f + 0.75f;
			rad += Mathf.PI * 2 * Time.deltaTime;

			Color color = selectedMark.color;
			color.a = ret * this.alpha;
			selectedMark.color = color;
		}
	}

	public void SetUnit(UnitDeckCellModel reference_)
	{
		// onUnlink is told about the old reference before it is replaced.
		if (this.reference != null && this.onUnlink != null) {
			this.onUnlink(this);
		}

		this.reference = reference_;

		if (reference_ != null)
		{
			this.Unit = true;
			this.unit.Setup(reference_.UnitModel, false);
			// The source cell in the unit list is marked as decked and disabled while this slot
			// holds it.
			reference_.DeckedMark = true;
			reference_.Disabled = true;

			if (this.onFill != null) {
				this.onFill(this);
			}
		}
		else
		{
			// reference is already null at this point, so Unreference does nothing and only the
			// unit object is hidden.
			Unlink();
		}
	}

	public void Unlink()
	{
		Unreference();
		this.Unit = false;
	}

	public void Unreference()
	{
		if (this.reference != null) {
			// Clears the flags that SetUnit set on the source cell.
			this.reference.DeckedMark = false;
			this.reference.Disabled = false;

			if (this.onUnlink != null) {
				this.onUnlink(this);
			}

			// The reference is cleared only after onUnlink, so the callback can still read
			// Reference.
			this.reference = null;
		}
	}

	public void Clear()
	{
		this.unit.Clear();
	}

	public void UpdateBadges()
	{
		// Badges are updated only while a unit is linked.
		if (Filled) {
			this.unit.OnUpdateBadges();
		}
	}

	private float alpha = 1.0f;
	public void SetAlpha(float _alpha)
	{
		alpha = _alpha;

		tk2dBaseSprite[] arrSprite = null;
		arrSprite = gameObject.GetComponentsInChildren<tk2dBaseSprite>();

		foreach (var baseSpr in arrSprite) {
			Color col = baseSpr.color;
			// Every child sprite takes this exact alpha, and its RGB is kept.
			baseSpr.color = new Color(col.r, col.g, col.b, _alpha);
		}

		tk2dTextMesh[] trts = null;
		trts = gameObject.GetComponentsInChildren<tk2dTextMesh>();

		foreach (var txr in trts) {
			Color col = txr.color;
			txr.color = new Color(col.r, col.g, col.b, _alpha);
			// Commit is needed for the text mesh to show the new color.
			txr.Commit();
		}

	}

	public void SetLabel(string _label)
	{
		if (label != null) {
			label.text = _label;
			label.Commit();
		}
	}

	/// <summary>
	/// ラベルのグラデーション指定(x,y)
	/// </summary>
	public void SetLabelGradient(int x, int y)
	{
		if (label != null) {
			label.textureGradientX = x;
			label.textureGradientY = y;
			label.Commit();
		}
	}

	/// <summary>
	/// ラベル位置の指定.
	/// </summary>
	public void SetLabelSpacing(int spacing)
	{
		if (label != null) {
			label.Spacing = spacing;
			label.Commit();
		}
	}

	private GameObject ptAssistMarkObj;
	private PtAssistMarkController ptAssistMark;
	private Defs.PtAssistType ptAssistType;
	
	public void UpdatePtAssist(Defs.PtAssistType ptAssistType_)
	{
		this.ptAssistType = ptAssistType_;
		// An empty slot, or one without a unit model, hides the mark and stops here.
		if (!Filled || reference.UnitModel == null)
		{
			if (this.ptAssistMarkObj != null) {
				this.ptAssistMarkObj.SetActive(false);
			}
			return;
		}

		switch (ptAssistType)
		{		
		case Defs.PtAssistType.None:
			if (this.ptAssistMarkObj != null) {
				this.ptAssistMarkObj.SetActive(false);
			}
			break;
		default:
			ActivatePtAssistMark();
			if (this.ptAssistMark != null) {
				this.ptAssistMark.Setup(ptAssistType, reference.UnitModel);
				this.ptAssistMark.PerfectEnable = true;
			}
			break;
		}
	}

	private void ActivatePtAssistMark()
	{
		if (this.ptAssistMarkObj == null) {
			this.ptAssistMarkObj = MenuFactory.Instance.CreatePtAssistMark();
			// The mark is parented beside the selection mark so it copies that local position. It
			// is then moved under unitObj, and setting transform.parent keeps its world position.
			this.ptAssistMarkObj.transform.parent = this.selectedMarkObj.transform.parent;
			this.ptAssistMarkObj.transform.localPosition = this.selectedMarkObj.transform.localPosition;
			this.ptAssistMarkObj.transform.parent = this.unitObj.transform;
			this.ptAssistMark = this.ptAssistMarkObj.GetComponent<PtAssistMarkController>();
		}
		else {
			this.ptAssistMarkObj.SetActive(true);
		}
	}
}
