/*
 * Shows one bonus line for a gacha unit and cycles it through each bonus that applies, fading the
 * label out and in between texts. Setup builds the list of states from the model, and SetLabel
 * shows the state at Index and moves Index on, wrapping to the start. The blink timer is static,
 * so all instances share one counter and swap their text in the same frame.
 */
using UnityEngine;


/// <summary>
/// ガチャ1行目の表示物
/// </summary>
public class GachaBonusInfoController : MonoBehaviour {
	/// <summary>
	/// The order must match the dels array in SetLabel, which is indexed by the enum value; Num has
	/// no entry in that array.
	/// </summary>
	private enum State {
		None,
		HyperUp,
		LevelFix,
		SkillLevelFix,
		BadgeUp,
		Num,
	}

	private static readonly float BLINK_TIME = 2f;

	private AlphaAnimationController alphaAnimation;

	public GameObject labelObj;
	private tk2dTextMesh label;

	private State state;
	private RecommendUnitModel model;

	private int maxLv;
	private int maxSkillLv;

	//次に表示すべきモードのインデックス
	private int index;

	/// <summary>
	/// Each bonus appears at most once, in the order HyperUp, LevelFix, SkillLevelFix, BadgeUp.
	/// </summary>
	private System.Collections.Generic.List<State> states = new System.Collections.Generic.List<State>();

	private bool IsHyperUp {
		get {
			return model.HyperUp;
		}
	}

	private bool IsLevelFix {
		get {
			return model.LevelFix;
		}
	}
	
	private bool IsLevelMaxFix {
		get {
			return model.minLv == maxLv;
		}
	}

	private bool IsSkillLevelFix {
		get {
			return model.SkillLevelFix;
		}
	}
	
	private bool IsSkillLevelMaxFix {
		get {
			return model.minSLv == maxSkillLv;
		}
	}

	private bool IsBadgeFix {
		get {
			return model.BadgeFix;
		}
	}

	private bool IsBadgeHyperUp {
		get {
			return model.HyperBadgeUp;
		}
	}

	/// <summary>
	/// Update advances counter once per frame, in the first instance whose Update runs. LateUpdate
	/// then re-arms the flag and resets counter after a full cycle.
	/// </summary>
	private static bool updateFlg;
	private static float counter;

	private int Index {
		get {
			return index;
		}
		set {
			// Out-of-range values wrap to 0, and so does any value while states is empty. With two
			// states Index goes 0, 1, then 2 becomes 0.
			if (value >= states.Count || value < 0) {
				index = 0;
				return;
			}
			index = value;
		}
	}

	void Awake() {
		label = labelObj.GetComponent<tk2dTextMesh>();
		alphaAnimation = gameObject.GetComponent<AlphaAnimationController>();
	}

	void Update() {
		// When no bonus applies, SetupNone leaves state at None. The label stays hidden, and this
		// instance neither reads nor advances the shared timer.
		if (state == State.None) {
			return;
		}

		if (updateFlg) {
			counter += Time.deltaTime;
			updateFlg = false;
		}

		if (BLINK_TIME <= counter) {
			SetLabel();
		}
		else {
			// Alpha rises from 0 at counter 0 to 1 at counter 1, then falls back to 0 at counter
			// 2, so the text changes while it is invisible.
			var alpha = Mathf.Sin(Mathf.PI * counter / BLINK_TIME);
			SetAlpha(alpha);
		}
	}

	void LateUpdate() {
		if (!updateFlg) {
			if (BLINK_TIME <= counter) {
				counter = 0f;
			}
			updateFlg = true;
		}
	}

	public void Setup(RecommendUnitModel _model, int _maxLv, int _maxSLv) {
		model = _model;
		maxLv = _maxLv;
		maxSkillLv = _maxSLv;

		states.Clear();
		Index = 0;

		//必要な表示ステータス数を計算
		if (IsHyperUp) {
			states.Add(State.HyperUp);
		}

		if (IsLevelFix) {
			states.Add(State.LevelFix);
		}

		if (IsSkillLevelFix) {
			states.Add(State.SkillLevelFix);
		}

		// Badge fix and badge hyper-up share one state, and SetupBadge picks the text.
		if (IsBadgeFix || IsBadgeHyperUp) {
			states.Add(State.BadgeUp);
		}

		SetLabel();
	}

	private void SetLabel() {
		var dels = new System.Action[]{
			SetupNone,
			SetupHyperUp,
			SetupLevelFix,
			SetupSkillLevelFix,
			SetupBadge,
		};
		
		// With an empty list the None slot is used, which hides the label.
		var nextState = states.Count > 0 ? states[Index] : State.None;

		var del = dels[(int)nextState];
		++Index;
		if(null != del)
		{
			del();
		}
	}

	private void SetupHyperUp() {
		state = State.HyperUp;

		UnityUtility.Active(labelObj);
		label.text = model.GetHyperUpString();
		label.Commit();
	}

	private void SetupLevelFix() {
		state = State.LevelFix;

		UnityUtility.Active(labelObj);
		label.text = model.GetLevelFixString(IsLevelMaxFix);
		label.Commit();
	}

	private void SetupSkillLevelFix() {
		state = State.SkillLevelFix;

		UnityUtility.Active(labelObj);
		label.text = model.GetSkillLevelFixString(IsSkillLevelMaxFix);
		label.Commit();
	}

	private void SetupBadge() {
		state = State.BadgeUp;
		UnityUtility.Active(labelObj);

		if (IsBadgeFix) {
			label.text = StringUtility.GACHA_BADGE_FIX_FORMAT;
			label.Commit();
		}
		// When both badge flags are set, this text overwrites the fixed badge text.
		if (IsBadgeHyperUp) {
			label.text = model.GetBadgeUpString();
			label.Commit();
		}
	}

	private void SetupNone() {
		state = State.None;
		UnityUtility.Deactive(labelObj);
	}

	private void SetAlpha(float alpha) {
		alphaAnimation.SetAlpha(alpha);
	}
}
