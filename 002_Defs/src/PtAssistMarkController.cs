/*
 * Shows a party-assist marker for a unit in one of two styles, chosen by the PtAssistType given to
 * Setup. Setup runs PtAssistUtility.Evaluate into one reused PtAssistResult. It then either picks
 * one of three simple icons from the match ratio, or lays out and colors up to two columns of
 * detail markers and decides whether the perfect marker's renderer is on. Awake must cache the
 * sprites and renderers before Setup runs. A static flag shared by every instance is pushed to the
 * anchor each frame, so one SetGlobalEnable call shows or hides all markers.
 */
using UnityEngine;

public class PtAssistMarkController : MonoBehaviour {
	/// <summary>
	/// The first pair colors matched and unmatched ls markers in the left column; the second pair
	/// colors the gvmLs markers in the right column.
	/// </summary>
	private static readonly Color ActiveColor = new Color32(45, 210, 250, 255);
	private static readonly Color DeactiveColor = new Color32(130, 70, 255, 255);
	private static readonly Color ActiveColor2 = new Color32(170, 255, 0, 255);
	private static readonly Color DeactiveColor2 = new Color32(30, 140, 45, 255);

	/// <summary>
	/// Columns sit half of X left and right of center, and rows are Y apart, centered on zero.
	/// </summary>
	private static readonly float DistanceIntervalX = 44.0f;
	private static readonly float DistanceIntervalY = 24.0f;

	[SerializeField]
	private GameObject anchor;

	[SerializeField]
	private GameObject simpleObj;
	private tk2dSprite simpleSprite;
	private Renderer simpleRenderer;

	[SerializeField]
	private GameObject detailRoot;
	[SerializeField]
	private GameObject[] detailObjs;
	private tk2dSprite[] detailSprites;

	[SerializeField]
	private GameObject perfectObj;
	private tk2dSprite perfectSprte;
	private Renderer perfectRenderer;

	private PtAssistResult assistResult = new PtAssistResult();

	/// <summary>
	/// Every instance reads this in Update, so a change shows on all markers by the next frame.
	/// </summary>
	static private bool globalEnable = true;

	static public void SetGlobalEnable( bool bEnable ) {
		globalEnable = bEnable;
	}

	private bool perfectEnable;
	public  bool PerfectEnable {
		get {
			return perfectEnable;
		}
		set {
			// This toggles the whole perfect object, while Setup sets only its renderer, so the
			// perfect marker shows only while this is also true.
			perfectEnable = value;
			perfectObj.SetActive(perfectEnable);
		}
	}

	public void Setup( Defs.PtAssistType type, UnitModel unitModel ) {
		// Each Setup hides the perfect object again until a caller sets it back.
		PerfectEnable = false;
		ChangeType(type);
		switch( type ) {
			case Defs.PtAssistType.None:
				break;
			case Defs.PtAssistType.Detail:
				PtAssistUtility.Evaluate(unitModel, ref assistResult, true);

				bool bCompleted = false;
				// When a leader skill exists but matches nothing, the whole detail array and the
				// perfect marker are hidden.
				if( assistResult.LsExists && assistResult.MatchRatio == 0.0f ) {
					for( int i = 0; i < detailObjs.Length; ++i ) {
						detailObjs[i].SetActive(false);
					}
					perfectRenderer.enabled = false;
				} else {
					// Completion starts true only when an ls exists, and any unmatched entry or
					// fully unmatched group clears it.
					bCompleted = assistResult.LsExists;

					if( assistResult.LsCompletelyUnmatched ) {
						bCompleted = false;

						for( int i = 0; i < GameUtility.LeaderSkillNumMax; ++i ) {
							detailObjs[i].SetActive(false);
						}
					} else {
						for( int i = 0; i < GameUtility.LeaderSkillNumMax; ++i ) {
							if( i < assistResult.lsCount ) {
								detailObjs[i].SetActive(true);

								Vector3 lp = detailObjs[i].transform.localPosition;
								// The ls column moves left only when ls2Exists, leaving room for
								// the gvmLs column on the right.
								lp.x = assistResult.ls2Exists ? -DistanceIntervalX * 0.5f : 0.0f;
								// This centers the column vertically: with lsCount 3 and Y 24, the
								// rows land at 24, 0 and -24.
								lp.y = ((assistResult.lsCount - 1) * DistanceIntervalY * 0.5f) - (i * DistanceIntervalY);
								detailObjs[i].transform.localPosition = lp;
								ApplySpriteColor(detailSprites[i], assistResult.lsMatches[i] ? ActiveColor : DeactiveColor);

								if( assistResult.lsMatches[i] == false ) {
									bCompleted = false;
								}
							} else {
								detailObjs[i].SetActive(false);
							}
						}
					}

					if( assistResult.GvmLsCompletelyUnmatched ) {
						// A fully unmatched gvmLs group breaks completion only when it has
						// entries; with none, bCompleted is left as it was.
						if( 0 < assistResult.gvmLsCount ) {
							bCompleted = false;
						}
						for( int i = 0; i < GameUtility.LeaderSkillNumMax; ++i ) {
							detailObjs[GameUtility.LeaderSkillNumMax + i].SetActive(false);
						}
					} else {
						for( int i = 0; i < GameUtility.LeaderSkillNumMax; ++i ) {
							if( i < assistResult.gvmLsCount ) {
								int index = GameUtility.LeaderSkillNumMax + i;
								detailObjs[index].SetActive(true);

								Vector3 pos = detailObjs[index].transform.localPosition;
								pos.x = DistanceIntervalX * 0.5f;
								pos.y = ((assistResult.gvmLsCount - 1) * DistanceIntervalY * 0.5f) - (i * DistanceIntervalY);
								detailObjs[index].transform.localPosition = pos;
								ApplySpriteColor(detailSprites[index], assistResult.gvmLsMatches[i] ? ActiveColor2 : DeactiveColor2);

								if( assistResult.gvmLsMatches[i] == false ) {
									bCompleted = false;
								}
							} else {
								detailObjs[GameUtility.LeaderSkillNumMax + i].SetActive(false);
							}
						}
					}

					perfectRenderer.enabled = bCompleted;
					if( bCompleted ) {
						// The perfect sprite depends on the unit's awakening state.
						MenuUtility.SetUnitMaskSpriteId(perfectSprte, unitModel.IsAwakening);
					}
				}
				break;
			case Defs.PtAssistType.Simple:
				PtAssistUtility.Evaluate(unitModel, ref assistResult, false);

				// Without an ls the simple icon is hidden and the ratio is ignored.
				if( !assistResult.LsExists ) {
					simpleRenderer.enabled = false;
				} else {
					simpleRenderer.enabled = true;
					float ratio = assistResult.MatchRatio;
					SetSimpleSprite(ratio);
				}
				break;
		}
	}

	public void ChangeType( Defs.PtAssistType type ) {
		switch( type ) {
			case Defs.PtAssistType.None:
				simpleObj.SetActive(false);
				detailRoot.SetActive(false);
				break;
			case Defs.PtAssistType.Detail:
				simpleObj.SetActive(false);
				detailRoot.SetActive(true);
				break;
			case Defs.PtAssistType.Simple:
				simpleObj.SetActive(true);
				detailRoot.SetActive(false);
				break;
		}
	}

	private void Awake() {
		simpleSprite = simpleObj.GetComponent<tk2dSprite>();
		simpleRenderer = simpleObj.GetComponent<Renderer>();

		detailSprites = new tk2dSprite[detailObjs.Length];
		for( int i = 0; i < detailSprites.Length; ++i ) {
			detailSprites[i] = detailObjs[i].GetComponent<tk2dSprite>();
		}

		perfectSprte = perfectObj.GetComponent<tk2dSprite>();
		perfectRenderer = perfectObj.GetComponent<Renderer>();
	}

	void Update() {
		anchor.SetActive(globalEnable);
	}

	/// <summary>
	/// A ratio of 1 or more gives icon 01, a ratio of 0 or less gives icon 03, and anything in
	/// between, such as 0.5, gives icon 02.
	/// </summary>
	private void SetSimpleSprite( float ratio ) {
		if( 1.0f <= ratio ) {
			simpleSprite.SetSprite("ico_pt_assist01");
		} else if( ratio <= 0.0f ) {
			simpleSprite.SetSprite("ico_pt_assist03");
		} else {
			simpleSprite.SetSprite("ico_pt_assist02");
		}
	}

	private void ApplySpriteColor( tk2dSprite spr, Color col ) {
		// The sprite's current alpha is kept so that only its hue changes.
		col.a = spr.color.a;
		spr.color = col;
	}
}
