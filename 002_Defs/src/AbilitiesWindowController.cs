/*
 * Lays out ability icons in rows of up to twelve and sizes the window's background to fit them.
 * Awake must run first, since it finds the "icon" template child, the background sprite and the
 * "explain" text that Setup uses. Setup clears the clones left by the previous call, expands each
 * id into its associated ids, drops duplicates and sorts them. It then reuses the template as the
 * first icon, clones it for the rest, places each icon, and sets the background height and the
 * explanation text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AbilitiesWindowController : MonoBehaviour {
	public const float LineHeight = 30f;
	private const int LineNumMax = 3;
	private const int IconNumMaxPerLine = 12;
	private const float IconSize = 34f;

	private tk2dSlicedSprite bgSprite;
	private GameObject iconObj;
	private GameObject[] iconObjs;
	private tk2dTextMesh explain;
	private int lineCount = 1;

	public int LineCount
	{
		get { return Math.Max(lineCount, 0); }
	}

	public float HeightDiff
	{
		// Height saved against a full three-line window: one line gives 30 * 2 = 60, three lines
		// give 0.
		get { return LineHeight * (LineNumMax - LineCount); }
	}
	
	public void Setup(IList<int> abilityIds, string explainText)
	{
		DestroyOldIcons();

		List<int> abilitylist = new List<int>(36);
		for (int i = 0, n = abilityIds.Count; i < n; ++i) {
			// An id of -1 is skipped, so it adds no icons.
			if (abilityIds[i] == -1) { continue; }
			HashSet<int> helpAbilityIds = MasterManager.Instance.GetAbilityAssociated(abilityIds[i]);
			foreach (int helpId in helpAbilityIds) {
				if (!abilitylist.Contains(helpId)) {
					abilitylist.Add(helpId);
				}
			}
		}
		abilitylist.Sort(SortUtility.abilityIdSorter);

		// Ceiling of count / 12 with at least one line: 0 icons give 1, 12 give 1, 13 give 2.
		lineCount = (Math.Max(abilitylist.Count-1, 0) / IconNumMaxPerLine) + 1;
		int iconNum = abilitylist.Count;
		float windowHeight = GetWindowHeight(LineCount);

		if (0 < iconNum) {
			iconObjs = new GameObject[iconNum];
			// The template itself is icon 0, which is why DestroyOldIcons starts at index 1.
			iconObjs[0] = iconObj;
			iconObj.GetComponent<tk2dBaseSprite>().SetSprite(SpriteNameHelper.GetAbilityById(abilitylist[0]));

			for (int i = 1; i < iconNum; ++i) {
				GameObject alternative = UnityEngine.Object.Instantiate(iconObj);
				iconObjs[i] = alternative;
			}
			for (int i = 0, n = abilitylist.Count; i < n; ++i) {
				GameObject icon = iconObjs[i];
				icon.GetComponent<tk2dBaseSprite>().SetSprite(SpriteNameHelper.GetAbilityById(abilitylist[i]));
				icon.transform.parent = iconObj.transform.parent;
				int line = i / IconNumMaxPerLine;
				int iconNumInLine = line < lineCount - 1 ? IconNumMaxPerLine : iconNum - (IconNumMaxPerLine * (lineCount - 1));
				float lineWidth = (iconNumInLine - 1) * IconSize;
				// Centres each line on x = 0: three icons span 68, so they sit at -34, 0 and 34.
				float x = (-lineWidth / 2f) + (i % IconNumMaxPerLine * IconSize);
				float lineHeight = (lineCount - 1) * IconSize;
				// Two lines give a window height of 82 and a span of 34, so the rows sit at y =
				// -24 and y = -58.
				float y = (-windowHeight / 2f) + (lineHeight / 2f) - (line * IconSize);
				icon.transform.localPosition = new Vector3(x, y, -0.1f);
				icon.transform.localScale = UnityEngine.Vector3.one;
			}
		}

		Vector2 bgDimensions = bgSprite.dimensions;
		bgDimensions.y = windowHeight;
		bgSprite.dimensions = bgDimensions;

		UnityUtility.SetText(explain, explainText);
	}

	private void Awake() {
		iconObj = transform.Find("icon").gameObject;
		bgSprite = GetComponent<tk2dSlicedSprite>();
		explain = transform.Find("explain").GetComponent<tk2dTextMesh>();
	}

	private float GetWindowHeight(int lineCount) {
		return 22f + LineHeight * lineCount;
	}
	
	private void DestroyOldIcons()
	{
		if(iconObjs != null)
		{
			// Index 0 is the template, which is kept so the next Setup can clone it again.
			for(int i =1, n = iconObjs.Length; i < n; ++i)
			{
				UnityEngine.Object.Destroy(iconObjs[i]);
			}
			iconObjs = null;
		}
	}
}
