/*
 * Lays out one slot per badge in a grid and grows the window to fit. Setup uses the template slot
 * for the first badge, clones it under the same parent for the rest, and positions each slot with
 * a layout helper. When more than one row is needed, it stretches the background and clones the
 * separator line once for each extra row. Clones from an earlier Setup call are not removed, so a
 * second call adds more.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BadgesWindowController : MonoBehaviour
{
	[SerializeField]
	private float distanceIntervalX;

	[SerializeField]
	private float distanceIntervalY;

	[SerializeField]
	private GameObject bgObj;
	private tk2dSlicedSprite bgSprite;

	[SerializeField]
	private GameObject lineObj;

	[SerializeField]
	private GameObject slotObj;

	[SerializeField]
	private int maxNumInLine = 7;

	private static readonly float UniqueSoulSlotScaleSize = 0.7f;


	private int lineCount = 0;


	public float Height {
		// The background's absolute height, which grows with each extra line.
		get { return Mathf.Abs(bgSprite.dimensions.y); }
	}

	void Awake() {
		this.bgSprite = bgObj.GetComponent<tk2dSlicedSprite>();
	}

	public void Setup( IList<BadgeModel> badges ) {
		this.lineCount = 0;
		
		// Null or empty input leaves the template slot as it is and creates nothing.
		if (badges == null || badges.Count == 0) {
			return;
		}
		
		var slots = new AdditiveUnitBadgeSlotController[badges.Count];
		// The template slot itself becomes the first badge's slot.
		slots[0] = slotObj.GetComponent<AdditiveUnitBadgeSlotController>();
		var beginningPos = slotObj.transform.localPosition;
		for (int i=1; i<badges.Count; i++) {
			var slotcopy = GameObject.Instantiate(slotObj) as GameObject;
			slotcopy.transform.parent = slotObj.transform.parent;
			slots[i] = slotcopy.GetComponent<AdditiveUnitBadgeSlotController>();
		}
		
		for (int i=0; i<badges.Count; i++) {
			var badge = badges[i];
			slots[i].SetBadge(badge.id, badge.lv, true);
			slots[i].SetOver(badge.LevelOverflow);
			slots[i].transform.localPosition = MenuUtility.GetUpperCenterLayoutPosition(i, badges.Count, beginningPos, this.maxNumInLine, this.distanceIntervalX, this.distanceIntervalY);
			if (badge.IsUnique) {
				// Unique badges get their slot scaled to 0.7 on x and y.
				slots[i].transform.SetLocalScaleXY(UniqueSoulSlotScaleSize);
			}
		}

		// ラインを増やす
		this.lineCount = (badges.Count + this.maxNumInLine -1) / maxNumInLine;
		if (this.lineCount >= 2) {
			var dim = bgSprite.dimensions;
			// For example, 3 lines grow the background by 2 × distanceIntervalY.
			dim.y += (this.lineCount - 1) * this.distanceIntervalY;
			bgSprite.dimensions = dim;
			for (int i=1; i<this.lineCount; i++) {
				var lineCopy = GameObject.Instantiate(lineObj) as GameObject;
				lineCopy.transform.parent = lineObj.transform.parent;
				// Each copy sits i row intervals below the original line.
				lineCopy.transform.localPosition = lineObj.transform.localPosition - new Vector3(0, this.distanceIntervalY * i);
			}
		}
	}
}
