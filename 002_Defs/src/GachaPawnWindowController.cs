/*
 * Runs the result screen of a gacha draw. It lays out one pawn per drawn unit, plays charge or
 * explosion effects on dummy pawns, then opens the pawns and shows a cut-in for new units. Setup
 * builds the pawns and disables the button, and Show starts the sequence. Opening is chained: each
 * finished open raises openCnt and sets nextOpen, and Update starts the next open once no cut-in
 * is showing. The button comes back only after the last pawn has opened.
 */
using UnityEngine;
using System.Collections;
using System;

public class GachaPawnWindowController : MonoBehaviour {

	private readonly string TAG = "GachaPawnWindowController";

	public GameObject pawnPrefab = null;
	public GameObject pawnRoot = null;
	public GameObject buttonObj = null;

	private tk2dUIButton button = null;

	public GameObject getUnitEffectPrefab = null;
	private EffectController getUnitEffect = null;
	public GameObject getUnitEffectAnchor = null;

	private ResultUnitController[] pawns;

	private System.Action whenEnd;

	private System.Action<int,System.Action> showCutIn;
	private System.Action showedCutIn;

	/// <summary>
	/// Counts the explosion pawns still playing; the last one to finish schedules OpenStart.
	/// </summary>
	private int thunderSemapho;
	private bool nextOpen;

	private bool isCutInOpend;

	/// <summary>
	/// True when any drawn unit is new, or has a badge while tutorial 1050 is not cleared. In
	/// normal gachas this switches from opening all pawns at once to opening them one by one.
	/// </summary>
	private bool insertNewUnitCutIn;

	private int openCnt;

	private bool isNormalGacha;

	private bool isNotice;

	void Awake() {
		this.button = this.buttonObj.GetComponent<tk2dUIButton>();
	}

	void Update() {
		// isCutInOpend holds the chain while a new-unit cut-in is on screen.
		if(!isCutInOpend && this.nextOpen) {
			this.nextOpen = false;
			StartCoroutine(Open(null,0.0f));
		}
	}

    public void Setup(AddUnitModel[] models, bool _isNormalGacha, GachaPawnController[] pawnCtrls, bool isNotice_, bool isExplosion) {
		this.insertNewUnitCutIn = false;
		this.isNotice = isNotice_;
		this.isNormalGacha = _isNormalGacha;
		this.openCnt = 0;
		UserModel user = UserManager.Instance.User;
		this.pawns = new ResultUnitController[models.Length];
		for (int i = 0; i < this.pawns.Length; i++) {
			GameObject pawn = UnityEngine.Object.Instantiate<GameObject>(this.pawnPrefab);
			GameUtility.ChangeLayersRecursively(pawn, "Overlay");
			pawn.transform.parent = this.pawnRoot.transform;
			// Pawns sit four to a row, 110 apart. Each row is 120 lower and 1 nearer the camera,
			// so i = 5 sits at (110, -120, -1).
			pawn.transform.localPosition = new Vector3(110.0f  * (i % 4), -120.0f * (i / 4), -1.0f * (i / 4));
			var c = pawn.GetComponent<ResultUnitController>();
			var unit = user.GetUnit(models[i].muid);
			// pawnCtrls must have at least as many entries as models.
			c.Build(unit, models[i].IsNew,pawnCtrls[i].DummyPawnType, isExplosion);
			this.pawns[i] = c;

			if (models[i].IsNew || (models[i].HasBadge && !TutorialManager.Instance.IsExtTutorialClear(1050))) {
				this.insertNewUnitCutIn = true;
			}
		}

		this.button.Disable = true;
	}

	public void Show(System.Action<int, System.Action> _showCutIn, System.Action _showedCutIn, System.Action _whenEnd) {
		this.whenEnd = _whenEnd;
        this.showCutIn = _showCutIn;
		this.showedCutIn = _showedCutIn;

		bool isExp = false;
		for (int i = 0; i < this.pawns.Length; i++) {
			// Dummy pawns without an explosion get a charge effect now; explosion pawns get theirs
			// after they jump.
			if (this.pawns[i].IsDummy) {			
				if (this.pawns[i].IsExplosion) {
					isExp = true;
				} else {
					PlayChargeEffect(this.pawns[i]);
				}
			}
		}
		float delayTime = 1.0f;
		// Normal and notice gachas open the first pawn at once; the others wait one second.
		if (this.isNotOpenDelay()) {
			delayTime = 0.0f;
		}
		for (int i = 0; i < this.pawns.Length; i++) {
			if (i == 0) {
				this.pawns[i].Show(()=>{
					if (!isExp) {
						StartCoroutine(this.Open(null, delayTime));
					}
				});
			}
			else {
                int index = i;
				this.pawns[i].Show(()=>{
					// Only a normal gacha with no cut-in and no explosion opens every other pawn
					// together with the first.
					if (!this.insertNewUnitCutIn && isNormalGacha && !isExp) {
						StartCoroutine(this.Open(this.pawns[index]));
					}
				});
			}
		}
		if (isExp) {
			// This is called by name, so the string must match the method name.
			Invoke("SetUpExplosion", 1.0f);
		}
    }
        
		private bool isNotOpenDelay() {
			if (this.isNormalGacha) {
				return true;
			}
			if (this.isNotice) {
				return true;
			}
			return false;
		}

		private void PlayChargeEffect(ResultUnitController pawn) {

			GameObject effectObj = MenuFactory.Instance.CreateEffect(MenuEffect.GachaCharge);
			effectObj.transform.parent = this.getUnitEffectAnchor.transform;
			GameUtility.ChangeLayersRecursively(effectObj, "Overlay");

			Vector3 pos = pawn.gameObject.transform.localPosition;
			var effect = effectObj.GetComponent<EffectController>();
			effect.gameObject.transform.localPosition = new Vector3( pos.x, pos.y + 32.0f, 0.0f );
			effect.Play();

			pawn.ChargeEfc = effect;
		}

		private void SetUpExplosion() {
			float delayTime = 0.1f;
			thunderSemapho = 0;

			for (int i = 0; i < this.pawns.Length; i++) {
				// Explosions start 0.4 seconds apart: at 0.1, 0.5, 0.9 seconds and so on.
				if (this.pawns[i].IsDummy) {
						StartCoroutine(PlayExplosionEffect(this.pawns[i],delayTime));
					delayTime += 0.4f;	
					thunderSemapho++;
				}
			}
		}

		private IEnumerator PlayExplosionEffect(ResultUnitController pawn, float delayTime) {
			yield return new WaitForSeconds(delayTime);
			GameObject effectObj = MenuFactory.Instance.CreateEffect(pawn.IsSuperExplosion ? MenuEffect.GachaExplosion2 : MenuEffect.GachaExplosion);
			effectObj.transform.parent = this.getUnitEffectAnchor.transform;
			GameUtility.ChangeLayersRecursively(effectObj, "Overlay");
			
			Vector3 pos = pawn.gameObject.transform.localPosition;
			var effect = effectObj.GetComponent<EffectController>();
			effect.gameObject.transform.localPosition = new Vector3( pos.x, pos.y, 0.0f );
			effect.Play();
			// The pawn jumps 0.45 seconds after its explosion, and the jump's end callback counts
			// that explosion down.
			StartCoroutine(playJumpAnim(pawn,0.45f));
		}

		private IEnumerator playJumpAnim(ResultUnitController pawn, float delayTime) {
			yield return new WaitForSeconds(delayTime);
			pawn.Jump(EndThunderEffect);
			if (pawn.IsExplosion) {
				PlayChargeEffect(pawn);
			}
		}

		private void EndThunderEffect() {
			thunderSemapho--;
			if (thunderSemapho <= 0) {
				// Opening starts 0.6 seconds after the last jump, the same way Show starts it when
				// there is no explosion.
				Invoke("OpenStart", 0.6f);
			}
		}

		private void OpenStart() {
			for (int i = 0; i < this.pawns.Length; i++) {
				if (i == 0) {
					StartCoroutine(this.Open(null));
				}
				else {
					var index = i;
					if (!this.insertNewUnitCutIn && isNormalGacha) {
						StartCoroutine(this.Open(this.pawns[index],0f));
					}
				}
			}
		}

		private IEnumerator Open(ResultUnitController ctrl = null, float delayTime = 0f) {
			yield return new WaitForSeconds(delayTime);

			bool playOpenSe = true;
			// In a normal gacha with no cut-in, pawns opened directly and the last pawn of the
			// chain open without the sound.
			if (!this.insertNewUnitCutIn && isNormalGacha) {
				if (ctrl != null || this.openCnt == this.pawns.Length - 1) {
					playOpenSe = false;
				}
			}
			// A null ctrl means the next pawn in the chain, taken from openCnt.
			if (ctrl == null) {
				if (this.pawns == null || this.openCnt >= this.pawns.Length) {
					yield return null;
				}
				
				ctrl = this.pawns[this.openCnt];
			}
			if (ctrl.IsNew || (ctrl.HasSoul && !TutorialManager.Instance.IsExtTutorialClear(1050))) {
				// One get-unit effect is created the first time it is needed, then moved to each
				// new unit.
				if(this.getUnitEffect == null) {
					GameObject effect = UnityEngine.Object.Instantiate<GameObject>(this.getUnitEffectPrefab);
					effect.transform.parent = this.getUnitEffectAnchor.transform;
					GameUtility.ChangeLayersRecursively(effect, "Overlay");
					this.getUnitEffect = effect.GetComponent<EffectController>();
				}
				Vector3 pos = ctrl.gameObject.transform.localPosition;
				this.getUnitEffect.gameObject.transform.localPosition = new Vector3( pos.x, pos.y, 0.0f );
				this.getUnitEffect.Play();
			}

			// The charge effect is removed before the pawn opens.
			if (ctrl.ChargeEfc != null) {
				ctrl.ChargeEfc.Remove();
				ctrl.ChargeEfc = null;
			}

			ctrl.Open(
				()=>{
					// The first callback ends the open. The second starts the cut-in, which holds
					// the chain through isCutInOpend until the cut-in's own callback clears it.
					if (this.openCnt >= this.pawns.Length - 1) {
						this.button.Disable = false;
					}
					else {
				 		this.openCnt++;
				 		this.nextOpen = true;
					}
				},() =>{
					this.isCutInOpend = true;
					StartCoroutine(this.StartShowNewUnitCutIn(ctrl, 0.3f));
				},playOpenSe
			);
		}

		private IEnumerator StartShowNewUnitCutIn(ResultUnitController ctrl, float delayTime) {
			yield return new WaitForSeconds(delayTime);
			// Charge effects are hidden behind the cut-in and played again once it closes.
			this.showChargeEffect(false);
			this.showCutIn(ctrl.Uid, () => {
				this.showedCutIn();
				this.showChargeEffect(true);
				this.isCutInOpend = false;
			});
		}

	private void OkMessage() {
		// whenEnd is cleared after use, so a second call does nothing.
		if (this.whenEnd != null) {
			this.whenEnd();
			this.whenEnd = null;
		}
	}

	private void showChargeEffect(bool on) {
		for (int i = 0; i < this.pawns.Length; i++) {
			// Only dummy pawns that still hold a charge effect are touched.
			if (this.pawns[i].IsDummy) {
				if (on) {
					if (this.pawns[i].ChargeEfc != null) {
						UnityUtility.Active(this.pawns[i].ChargeEfc.gameObject);
						this.pawns[i].ChargeEfc.Play();
					}
				} else {
					if (this.pawns[i].ChargeEfc != null) {
						UnityUtility.Deactive(this.pawns[i].ChargeEfc.gameObject);
					}
				}
			}
		}
	}
}
