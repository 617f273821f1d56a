/*
 * Plays the unit evolution result sequence on screen. Start reads the request and result from
 * MenuManager and builds the background and the new-unit cut-in. In skip mode it shows the evolved
 * unit's image; otherwise it shows the base unit's image and builds the per-material lights, the
 * change animation, the white effect and the pawn, all inactive. Play relies on that setup: it
 * lowers the music and runs the cut-in alone, or the chain of lights, fade-out, pawn, effect and
 * cut-in. Every path ends in Back, which calls the caller's callback and restores the music
 * volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 進化結果画面.
/// </summary>
public class UnitEvolutionResultViewController : MonoBehaviour, IOverlayView, IAnimationReceiver
{
	// ---------------------------------------
	// Constant
	// ---------------------------------------
	private const string TAG = "UnitEvolutionResultViewController";
	
	// ---------------------------------------
	// Inspector
	// ---------------------------------------
	public GameObject bgPrefab;
	public GameObject bgRoot;
	private GameObject bgObj;
	public GameObject evoLightAnimationPrefab;
	public GameObject evoLightAnimationRoot;
	/// <summary>
	/// One light animation per material, sharing indexes with evoLightEffectObjs; each is destroyed
	/// when its "evolight_into" clip ends.
	/// </summary>
	private GameObject[] evoLightAnimationObjs;
	public GameObject evoLightEffectPrefab;
	public GameObject evoLightEffectRoot;
	public GameObject evoChangeAnimationRoot;
	/// <summary>
	/// One flying light per material; each is destroyed 1.0 seconds after its first production
	/// callback runs.
	/// </summary>
	private GameObject[] evoLightEffectObjs;
	/// <summary>
	/// A second instance of evoLightAnimationPrefab, used only for the "evolight_change" clip.
	/// </summary>
	private	GameObject evoChangeAnimationObj;

	public GameObject pawnEvoRoot;
	/// <summary>
	/// Built inactive in Start when not skipping, shown by PlayPawnEvoAnim and destroyed by the
	/// pawn's second callback.
	/// </summary>
	private GameObject pawnEvoObj;

	public GameObject evoEffectPrefab;
	public GameObject evoEffectRoot;
	private GameObject evoEffectObj;
	
	public GameObject unitObj;
	private tk2dSprite unitSprite;
	
	public GameObject unitGetCutInViewPrefab;
	public GameObject unitGetCutInViewAnchor;
	private UnitGetCutinViewController unitGetCutInView;
	
	// SE
	public AudioClip seMonsterEvol;
	public AudioClip seMonsterEvolPhoton;
	public AudioClip seMonsterEvolStandby;

	// ---------------------------------------
	// privte
	// ---------------------------------------
	
	// 進化用のassetの返信
	private EvolutionRequestParams request;
	
	// 進化結果情報返信
	private EvolutionResultModel result;
	
	/// <summary>
	/// Set by Play; wraps the caller's callback and then restores the music volume to 1.
	/// </summary>
	private System.Action whenEnd;
	
	// スキップ状態
	private bool isSkip;

	// ---------------------------------------
	// Monobehavior
	// ---------------------------------------
	public UnitEvolutionResultViewController()
	{
	}
	
	void Awake()
	{
		// Cached in Awake so Start (via SetUnitDetail) and UnitFadeOut can use it.
		unitSprite = unitObj.GetComponent<tk2dSprite>();
	}

	void Start()
	{
		// Both values come from MenuManager, so they must be filled before this object's Start
		// runs.
		request = MenuManager.Instance.EvolutionRequest;
		result = MenuManager.Instance.EvolutionResult;

		// 背景プレハブロード
		bgObj = MonoBehaviour.Instantiate( bgPrefab ) as GameObject;
		bgObj.transform.parent = bgRoot.transform;
		bgObj.transform.localPosition = Vector3.zero;
		GameUtility.ChangeLayersRecursively(bgObj, this.gameObject.layer);
		
		CreateNewUnitInfo();
		
		// Skipping needs the saved skip setting and a first result unit that is not new, so a new
		// unit always gets the full sequence.
		isSkip = SaveManager.Instance.LoadSkip() && result.units[0].IsNew ==  false;
		
		if(isSkip)
		{
			// スキップ時
			UnitModel resultUnitModel = UserManager.Instance.User.GetUnit(result.units[0].muid);
			// No transformation is shown when skipping, so the evolved unit is looked up among the
			// user's units by muid.
			SetUnitDetail(resultUnitModel.Id, resultUnitModel.DetailFileName);
		}
		else
		{
			// 進化素材ユニットの画像を貼る
			UnitModel baseMasterData = MenuManager.Instance.EvolutionBaseUnit;
			SetUnitDetail(baseMasterData.Id, baseMasterData.DetailFileName);
			
			// The material count sizes both light arrays; CreateLightEffect later walks one light
			// per material.
			int materialCount = request.CurrentMaterialCount;
			
			evoLightEffectObjs = new GameObject[materialCount];
			// 素材数分作る
			for(int i=0; i< materialCount; i++)
			{
				evoLightEffectObjs[i] = MonoBehaviour.Instantiate(evoLightEffectPrefab) as GameObject;
	
				evoLightEffectObjs[i].transform.parent = evoLightEffectRoot.transform;
				evoLightEffectObjs[i].transform.localPosition = Vector3.zero;
				evoLightEffectObjs[i].transform.localScale = Vector3.one;
				evoLightEffectObjs[i].layer = this.gameObject.layer;
				evoLightEffectObjs[i].SetActive(false);
			}
			
			evoLightAnimationObjs = new GameObject[materialCount];
			// 素材数分作る
			for(int i=0; i< materialCount; i++)
			{
				evoLightAnimationObjs[i] = MonoBehaviour.Instantiate(evoLightAnimationPrefab) as GameObject;
				
				evoLightAnimationObjs[i].transform.parent = evoLightAnimationRoot.transform;
				evoLightAnimationObjs[i].transform.localPosition = Vector3.zero;
				evoLightAnimationObjs[i].transform.localScale = Vector3.one;
				evoLightAnimationObjs[i].layer = this.gameObject.layer;
				evoLightAnimationObjs[i].SetActive(false);
			}
			
			// Placed at z -0.1 under its root, slightly apart from the light animations.
			evoChangeAnimationObj = MonoBehaviour.Instantiate(evoLightAnimationPrefab) as GameObject;
			evoChangeAnimationObj.name = "evoChange";
			evoChangeAnimationObj.transform.parent = evoChangeAnimationRoot.transform;
			evoChangeAnimationObj.transform.localPosition = new Vector3(0f, 0f, -0.1f);
			evoChangeAnimationObj.transform.localScale = Vector3.one;
			evoChangeAnimationObj.layer = this.gameObject.layer;
			evoChangeAnimationObj.SetActive(false);

			// 進化位の白いエフェクト
			evoEffectObj = MonoBehaviour.Instantiate(evoEffectPrefab) as GameObject;
			evoEffectObj.transform.parent = evoEffectRoot.transform;
			evoEffectObj.transform.localPosition = Vector3.zero;
			evoEffectObj.transform.localScale = Vector3.one;
			evoEffectObj.layer = this.gameObject.layer;
			evoEffectObj.SetActive(false);
			
			// 進化前ポーンを生成
			pawnEvoObj = CreatePawn();
		}
	}
	
	/// <summary>
	/// 進化素材のポーンを生成して返す
	/// </summary>
	private GameObject CreatePawn()
	{
		// The pawn's rarity rank and badge come from the first result unit's master data.
		UnitMasterModel unitMaster = MasterManager.Instance.GetUnit(result.units[0].mid);
		GameObject pawnObj = MenuFactory.Instance.CreateEvoPawn(Vector3.zero, unitMaster.RarityRank, result.units[0].HasBadge);
		pawnObj.transform.parent = pawnEvoRoot.transform;
		pawnObj.transform.localPosition = Vector3.zero;
		pawnObj.SetActive(false);

		return pawnObj;
	}
	
	/// <summary>
	/// 新規ユニット用の演出を生成する
	/// </summary>
	private void CreateNewUnitInfo()
	{
		GameObject unitGetCutInObj = GameObject.Instantiate(unitGetCutInViewPrefab) as GameObject;
		unitGetCutInObj.transform.parent = unitGetCutInViewAnchor.transform;
		unitGetCutInObj.transform.localPosition = Vector3.zero;

		// Built in both modes, because both modes end with this cut-in.
		unitGetCutInView = unitGetCutInObj.GetComponent<UnitGetCutinViewController>();					
	}

	/// <summary>
	/// 新規ユニットカットイン演出を再生する
	/// </summary>
	private void ShowUnitGetCutInView(System.Action callback, bool skipAnim)
	{		
		AddUnitModel unit = MenuManager.Instance.EvolutionResult.units[0]; 

		// The cut-in is for the first result unit; skipAnim is true only on the skip path.
		unitGetCutInView.Play(unit.muid, false, callback, skipAnim, false, false, true, 0.3f);
	}
	
	/// <summary>
	/// 演出開始処理
	/// </summary>
	public void Play(System.Action finish)
	{
		// The callback is stored rather than run here, because the sequence finishes later inside
		// the cut-in callback that calls Back.
		this.whenEnd = () => {
			if(finish != null)
			{
				finish();
			}
			// 音楽の大きさを元に戻す
			SoundManager.Instance.SetMusicVolume(1f, 1f);
		};

		// 音楽の大きさを0.3に
		SoundManager.Instance.SetMusicVolume(0.3f, 1f);

		// スキップ時は新規ユニットカットインのみ再生する
		if(isSkip) {
			this.ShowUnitGetCutInView(() => {
				Back();
			}, true);
		}
		else {
			// Relies on Start having filled evoLightEffectObjs on the non-skip path.
			CreateLightEffect();
		}
	}
	
	/// <summary>
	/// 非表示時
	/// </summary>
	public void Hided()
	{
	}
	
	/// <summary>
	/// デフォルト状態に戻す
	/// </summary>
	private void Back()
	{
		// Both cut-in callbacks end here, so this is where the caller is notified.
		if(this.whenEnd != null)
		{
			this.whenEnd();
		}
	}

	// ---------------------------------------

	
	/// <summary>
	/// 光演出を生成
	/// </summary>
	private void CreateLightEffect()
	{
		// 素材分ループさせる
		for( int i = 0 ; i < evoLightEffectObjs.Length ; ++i )
		{
			// A per-iteration copy; the closures below would otherwise all see the final value of
			// the shared loop variable i.
			int index = i;
			GameObject effObj = evoLightEffectObjs[i];
			effObj.SetActive(true);
			LightMover lightMoverComponent = effObj.AddComponent<LightMover>();

			// setupを呼んでから実行
			lightMoverComponent.Setup(evoLightEffectRoot.transform.position, 600f, (float)(0.35f * i), 0.6f);
			// The first callback plays the light's effect and schedules its sound and removal. The
			// second builds the light animation with the same index.
			lightMoverComponent.StartProduction(
																	() => {
																					EffectController effectCtrl = effObj.GetComponent<EffectController>();
																					effectCtrl.Play();

																					AnimationEventHandler eventHandler = effObj.AddComponent<AnimationEventHandler>();

																					// 光が光ってくるSE
																					eventHandler.EventTimer(0.3f, () => {
																																			SoundManager.Instance.PlayOneShot(this.seMonsterEvolPhoton);
																																		});

																					// Only the timer of the last index, Length - 1,
																					// continues the sequence. Invoke finds
																					// PlayPawnEvoAnim by its name string, so renaming
																					// that method breaks the pawn step without a compile
																					// error.
																					eventHandler.EventTimer(1.0f, () => {
																																			// 吹っ飛んでいた光を消去
																																			MonoBehaviour.Destroy(effObj);

																																			// 最後の光の時
																																			if(index == evoLightEffectObjs.Length -1)
																																			{
																																					
																																				// 進化素材のキャラクタが消えていく演出を再生する
																																				StartCoroutine(UnitFadeOut());

																																				// 光演出が全て終了した時、ポーンの演出を再生する
																																				this.Invoke("PlayPawnEvoAnim",0.2f);

																																				// 光発射時光が発射したらキラーンとなりながら、暗転するケーススタディ
																																				PlayEvoChangeEffAnim();

																																			}
																																		});
																				},
																() => {																	

																					// 光アニメーションを生成
																					CreateEvoLightAnim(index);
																				}
																);
		}
	}

	/// <summary>
	/// 進化Topのアニメーション再生
	/// </summary>
	private void PlayEvoChangeEffAnim()
	{
		// Attaching this view routes the clip's events to ReceiveMessage.
		var animeHandler = evoChangeAnimationObj.GetComponent<AnimationController>();

		// アニメーションの受け取りを指定する
		animeHandler.AttachReceiver(this);				

		// The object is destroyed when the clip ends, so this can run only once per view.
		animeHandler.Play( "evolight_change" ,
			() => {
			// 終了処理

			// 光アニメオブジェクトを消去
			MonoBehaviour.Destroy(evoChangeAnimationObj);
			});
	}
	
	/// <summary>
	/// 進化の光を生成する
	/// </summary>
	/// <param name="index">Index.</param>
	private void CreateEvoLightAnim(int index)
	{
		// Same index as the flying light whose callback called this.
		GameObject obj = evoLightAnimationObjs[index];

		var animeHandler = obj.GetComponent<AnimationController>();

		// アニメーションの受け取りを指定する
		animeHandler.AttachReceiver(this);		

		// 折りたたみ.
		{
			string animClip = "evolight_into";

			animeHandler.Play( animClip,
				() => {
				// 終了処理

				// 光アニメオブジェクトを消去
				MonoBehaviour.Destroy(obj);
				});
		}
	}

	/// <summary>
	/// 進化素材のポーン演出を再生する
	/// </summary>
	private void PlayPawnEvoAnim()
	{
		// ポーンを明示する
		var pawnObj = pawnEvoObj;
		// The pawn stays hidden until all lights are done.
		pawnObj.SetActive(true);

		// The first callback plays the evolution sound and white effect. The second starts the
		// cut-in, which ends in Back, and destroys the pawn.
		var pawn = pawnObj.GetComponent<EvoPawnController>();

		// ポーン演出を明示する 
		pawn.PlayOpen(
			() => {
				SoundManager.Instance.PlayOneShot(this.seMonsterEvol);
				// 終了時

				// 進化成功演出.
				PlayEvoEffect();
			},
			() => {
				// ユニットゲットカットイン演出を再生する
				this.ShowUnitGetCutInView(() => { Back();}, false);

				// ポーンを消去する
				GameObject.Destroy(pawnObj);
			},
			true);

		// ちょっと遅らせてSEを再生
		var eventHandler = pawnObj.AddComponent<AnimationEventHandler>();
		// The standby sound is timed by a handler added to the pawn itself.
		eventHandler.EventTimer(0.2f,
		                        ()=>{
									SoundManager.Instance.PlayOneShot(this.seMonsterEvolStandby);
		                        });
	}

	/// <summary>
	/// 進化成功演出
	/// </summary>
	private void PlayEvoEffect()
	{
		// The guard keeps an already active effect from being activated again.
		if (!evoEffectObj.activeSelf) evoEffectObj.SetActive(true);

		var effect = evoEffectObj.GetComponent<EffectController>();
		effect.Play();
	}

	/// <summary>
	/// アニメーションイベントを受信する
	/// </summary>
	/// <param name="ctrl">Control.</param>
	/// <param name="tag">Tag.</param>
	public void ReceiveMessage(AnimationController ctrl, string tag)
	{
		// アニメーションに連動したイベントを再生する
		var evHandler = ctrl.gameObject.GetComponent<AnimationEventHandler >();
		// Events from objects without an AnimationEventHandler are ignored.
		if (evHandler != null) {
			evHandler.Dispatch(tag);
		}
	}

	/// <summary>
	/// 進化素材のキャラクターをフェードアウトさせる
	/// </summary>
	IEnumerator UnitFadeOut()
	{
		// Alpha is (0.3 - time) / 0.3; at time 0.15 it is 0.5. Time is added after the yield, so
		// the first frame keeps full alpha.
		float time = 0.0f;
		
		// 0.3秒かけてフェードアウト
		float fadeOutTime = 0.3f;
		// The starting color is kept so that only alpha changes.
		Color col = unitSprite.color;
		
		while(time < fadeOutTime)
		{
			// The loop can exit with alpha above zero, which is why the line after it forces alpha
			// to 0.
			unitSprite.color = new Color(col.r, col.g, col.b, (fadeOutTime - time) / fadeOutTime);
			yield return null;
			time += Time.deltaTime;
		}
		
		// 念の為にアルファを0にしておく
		unitSprite.color = new Color(col.r, col.g, col.b, 0);
		
	}
	
	/// <summary>
	/// 詳細画像をセットする.
	/// </summary>
	private void SetUnitDetail(int id, string fName)
	{
		// 詳細画像読み込み

		tk2dSpriteCollectionData texture = UnitFactory.Instance.GetUnitDetailSprite(id);
		// When no sprite data is found, the sprite is left as it was.
		if(texture == null)
		{
			// 読み込み失敗
			return;
		}
		unitSprite.SetSprite(texture, fName);
		
	}
}
