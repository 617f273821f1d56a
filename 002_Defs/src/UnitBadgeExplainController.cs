/*
 * Fills a badge detail panel. Awake caches the text and slot components from the assigned objects,
 * and Start builds the slot as a Normal frame. Setup looks up the master badge, writes the name,
 * explanation and level text, and shows the badge in the slot. An unknown id clears everything.
 */
using UnityEngine;

public class UnitBadgeExplainController : MonoBehaviour
{
	private void Awake()
	{
		this.nameText = this.nameObj.GetComponent<UIShadowTextController>();
		this.lvText = this.lvObj.GetComponent<UIShadowTextController>();
		this.commentText = this.commentObj.GetComponent<UIShadowTextController>();
		this.slot = this.slotObj.GetComponent<UnitBadgeSlotController>();
	}

	private void Start()
	{
		bool isAwaken = false;
		// Runs in Start, after Awake has cached the slot component.
		this.slot.Build(true, true, isAwaken, Defs.Badge.BadgeSlotType.Normal, false);
	}

	private void Update()
	{
	}

	public void Setup(int _id, int _lv)
	{
		BadgeMasterModel badge = MasterManager.Instance.GetBadge(_id);
		// An id with no master entry blanks the panel instead of showing stale text.
		if (badge == null)
		{
			this.Clear();
			return;
		}
		BadgeModel badgeModel = new BadgeModel(badge, _lv);
		this.nameText.Text = badgeModel.Name;
		this.commentText.Text = BadgeUtility.GetExplain(badgeModel, true, BadgeExplainType.UnitDetail);
		// At max level the text shows StringUtility.NUMBER_MAX instead of a ratio. Otherwise it
		// shows the current and max level, e.g. 3/5.
		if (badgeModel.IsMaxLv)
		{
			this.lvText.Text = string.Format("^00Lv.^03{0}", StringUtility.NUMBER_MAX);
		}
		else
		{
			this.lvText.Text = string.Format("^00Lv.{0}/{1}", badgeModel.lv, badgeModel.MaxLv);
		}
		// The slot shows the badge with its joint visible.
		this.slot.SetBadge(badgeModel.id, badgeModel.lv, true);
	}

	public void Clear()
	{
		this.nameText.Text = string.Empty;
		this.commentText.Text = string.Empty;
		this.lvText.Text = string.Empty;
		this.slot.Clear();
	}

	public void SetAlpha(float alpha)
	{
		this.slot.SetAlpha(alpha);
	}

	public GameObject nameObj;

	private UIShadowTextController nameText;

	public GameObject lvObj;

	private UIShadowTextController lvText;

	public GameObject commentObj;

	private UIShadowTextController commentText;

	public GameObject slotObj;

	private UnitBadgeSlotController slot;
}
