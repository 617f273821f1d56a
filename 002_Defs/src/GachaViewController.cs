/*
 * Drives the gacha draw presentation from setup to handoff. Start rolls the presentation lottery
 * from the draw result stored on MenuManager and queues one pawn per drawn unit. It also builds
 * the background and two magic squares, and arms a panel whose trigger calls StartAnimation.
 * StartAnimation plays the squares, and PlayShots then launches a queued pawn every 0.2 seconds;
 * pawns call back into OnStartThunder, which may add thunder effects. ShotFinish, scheduled either
 * by the last pawn's Play callback or by OnStartThunder, hides the pawns and shows the single-unit
 * cut-in or the results window. Back then fires the callback stored by Play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ここで主にガチャ演出を行っています。
/// </summary>
public class GachaViewController : MonoBehaviour, IOverlayView
{
	private static readonly string TAG = "GachaViewController";

	/// <summary>ガチャ演出背景を表示する位置</summary>
	[SerializeField]
	private GameObject bgAnchor;
	/// <summary>魔法陣を表示するレイヤー</summary>
	[SerializeField]
	private GameObject layer1;
	/// <summary>ポーンが登場するエフェクト表示位置</summary>
	[SerializeField]
	private GameObject circleAnchor;

	#region 魔法陣

	/// <summary>通常魔法陣</summary>
	private AnimationController msAnim;
	/// <summary>11連用赤魔法陣</summary>
	private AnimationController msRedAnim;
	/// <summary>ポーンが登場するエフェクト</summary>
	private EffectController circleEffect;

	#endregion

	#region ガチャ背景

	/// <summary>ガチャ演出背景Prefab</summary>
	[SerializeField]
	private GameObject bgPfb;
	/// <summary>背景コントローラー</summary>
	private UnitGetCutinBackgroundController bgCtl;

	#endregion

	#region 各種パネル

	/// <summary>[有償、限定、特殊ガチャ時用]通常のガチャパネル</summary>
	[SerializeField]
	private GameObject normalPanelObj;
	/// <summary>[有償、限定、特殊ガチャ時用]通常のガチャパネル</summary>
	private GachaPanelController normalPanel;

	/// <summary>[アンドロイドガチャ時用]レア目ない時のガチャパネル</summary>
	[SerializeField]
	private GameObject rarePanelObj;
	/// <summary>[アンドロイドガチャ時用]レア目ない時のガチャパネル</summary>
	private GachaPanelController rarePanel;

	/// <summary>[アンドロイドガチャ時用]イベント時のガチャパネル</summary>
	[SerializeField]
	private GameObject rare11PanelObj;
	/// <summary>[アンドロイドガチャ時用]イベント時のガチャパネル</summary>
	private GachaPanelController rare11Panel;

	/// <summary>10連引いた時に出現するガチャ結果</summary>
	[SerializeField]
	private GameObject gachaPawnWindowObj;
	/// <summary>10連引いた時に出現するガチャ結果</summary>
	private GachaPawnWindowController gachaPawnWindow;

	#endregion

	#region UnitGetKetushiki

	[SerializeField]
	private GameObject unitGetCutInViewPrefab;

	[SerializeField]
	private GameObject unitGetCutInViewAnchor;

	/// <summary>
	/// Built by CreateNewUnitInfo at the end of Start. It plays the new-unit cut-in for single
	/// draws and for per-unit reveals from the results window, and ShowedUnitGetCutInView hides it
	/// again.
	/// </summary>
	private UnitGetCutinViewController unitGetCutInView;
	
	#endregion

	/// <summary>今引いているガチャのID</summary>
	private GameUtility.GachaId gachaId;

	/// <summary>単発？</summary>
	private bool isSingle;

	/// <summary>ガチャキャラの初期位置</summary>
	[SerializeField]
	private GameObject[] pawnStartPositions;

	/// <summary>ガチャキャラの終了位置</summary>
	[SerializeField]
	private GameObject[] pawnEndPositions;

	/// <summary>
	/// PlayThunder picks between this clip and superThunderSe using the pawn's IsSuperThunder flag,
	/// and skips a null clip. elevenMagicSquareSE plays only when StartAnimation runs for
	/// Rare11Android or Special11Android.
	/// </summary>
	[SerializeField]
	private AudioClip thunderSE;

	[SerializeField]
	private AudioClip elevenMagicSquareSE;

	[SerializeField]
	private AudioClip superThunderSe;

	/// <summary>
	/// ガチャ演出用の、すべてのポーンをスタックするためのキュー
	/// </summary>
	private Queue<GameObject> pawnQue = new Queue<GameObject>();

	/// <summary>演出でレア目弾いたキャラ</summary>
	private List<GachaPawnController> shotedList = new List<GachaPawnController>();

	/// <summary>ガチャキャラが部分潤転抽選したのが当たりだった時にエフェクト再生</summary>
	private List<GameObject> thnderEfcList = new List<GameObject>();

	/// <summary>
	/// Holds the effects for super-thunder pawns. They are kept apart from thnderEfcList because
	/// DestroyThunder releases each list through its own factory call.
	/// </summary>
	private List<GameObject> thnderEfc2List = new List<GameObject>();

	/// <summary>ガチャキャラが出現した時の、ダミーのキャラ最大数は3人</summary>
	private const int DUMMY_PAWN_MAX = 3;

	/// <summary>
	/// 倍確などの演出抽選結果を保持しているフィールド
	/// UIデバッグ時に抽選結果から好きな演出を再生できるように
	/// </summary>
	private GachaLotteryResultModel lotteryResult;

	/// <summary>
	/// ShotFinish stops these through StopCharge on multi draws, and DestroyCharge removes them
	/// after the last pawn hides.
	/// </summary>
	private List<EffectController> chargeEfcList = new List<EffectController>();

	/// <summary>
	/// 生成済みのポーン初期位置
	/// </summary>
	private Dictionary<int,GameObject> createdPawnPos = new Dictionary<int,GameObject>(UnityUtility.IntComparer);

	/// <summary>
	/// 部分潤転アニメーション用フラグ
	/// </summary>
	/// <value><c>true</c> if is thunder hit animation; otherwise, <c>false</c>.</value>
	private bool isThunderHitAnimation;

	/// <summary>
	/// 赤魔法陣の移動演出を再生済みか
	/// </summary>
	/// <value><c>true</c> if is play ms red anim; otherwise, <c>false</c>.</value>
	private bool isPlayMsRedAnim;

	/// <summary>
	/// アニメーション用タイマー
	/// </summary>
	/// <value>The animation timer.</value>
	private float animationTimer;

	/// <summary>ガチャ演出終了時のコールバック</summary>
	private Action whenEnd;

	/// <summary>
	/// Lowers the music to 0.3, which Hided restores to 1, and stores a wrapper around finish. Back
	/// only reaches finish if Play ran before it.
	/// </summary>
	public void Play(Action finish)
	{
		SoundManager.Instance.SetMusicVolume(0.3f, 1f);
		whenEnd = () =>
		{
			if(finish != null)
			{
				finish();
			}
		};
	}

	/// <summary>
	/// Teardown after the view is hidden. It returns each shot pawn and both magic squares to
	/// MenuFactory, using index 0 for the normal square and 1 for the red one, the same indices
	/// Start created them with, and then empties shotedList.
	/// </summary>
	public void Hided()
	{
		foreach(var pawn in shotedList)
		{
			MenuFactory.Instance.DestroyGachaPawn(pawn.gameObject);
		}
		MenuFactory.Instance.DestroyMagicSquare(msAnim.gameObject, 0);
		MenuFactory.Instance.DestroyMagicSquare(msRedAnim.gameObject, 1);
		shotedList.Clear();
		SoundManager.Instance.SetMusicVolume(1f, 1f);
	}

	#region MonoBehaviour methods

	void Awake()
	{
		// Caches the panel controllers and hides all three panels, so Start can turn on the single
		// panel that fits the current gacha id.
		normalPanel = normalPanelObj.GetComponent<GachaPanelController>();
		normalPanelObj.SetActive(false);

		rarePanel = rarePanelObj.GetComponent<GachaPanelController>();
		rarePanelObj.SetActive(false);

		rare11Panel = rare11PanelObj.GetComponent<GachaPanelController>();
		rare11PanelObj.SetActive(false);

		gachaPawnWindow = gachaPawnWindowObj.GetComponent<GachaPawnWindowController>();
	}

	void Start()
	{
		var gachaResult = MenuManager.Instance.GachaResult;

		// isSingle must be set before LotteryAnimation, because LotteryMiddleLate reads it.
		// LotteryAnimation also fills pawnQue, so every pawn exists before a panel can start
		// PlayShots.
		isSingle = gachaResult.units.Length == 1;
		lotteryResult = LotteryAnimation(gachaResult);

		gachaId = MenuManager.Instance.gachaSelectedId;

		// ガチャ演出背景の生成
		var bgObj = Instantiate(bgPfb) as GameObject;
		bgObj.transform.parent = bgAnchor.transform;
		bgObj.transform.localPosition = Vector3.zero;
		GameUtility.ChangeLayersRecursively(bgObj, bgAnchor.layer);
		bgCtl = bgObj.GetComponent<UnitGetCutinBackgroundController>();
		bgCtl.SetUp(gachaId != GameUtility.GachaId.NormalAndroid);
		bgCtl.SetGacha();

		// 通常魔法陣の生成
		var msPfb = MenuFactory.Instance.CreateMagicSquare(0);
		msPfb.transform.parent = circleAnchor.transform;
		msPfb.transform.localPosition = Vector3.zero;
		msPfb.transform.localRotation = Quaternion.Euler(new Vector3(72f, 0f, 0f)); // X軸回転は暫定
		msPfb.transform.localScale = new Vector3(1.4f, 1.3f, 1.1f);
		msAnim = msPfb.GetComponent<AnimationController>();
		// Needs msAnim from the line above, because it resets that square's bone colors.
		InitAnimColor();
		
		// 赤魔法陣の生成
		var msRedPfb = MenuFactory.Instance.CreateMagicSquare(1);
		msRedPfb.transform.parent = circleAnchor.transform;
		// The red square waits far off at y = -2000. HitThunder moves it to y = -1, and
		// ThunderHitAnimation then slides it up to 1.
		msRedPfb.transform.localPosition = new Vector3(0, -2000f, 0);
		msRedPfb.transform.localRotation = Quaternion.Euler(new Vector3(72f, 0f, 0f)); // X軸回転は暫定
		msRedPfb.transform.localScale = new Vector3(1.4f, 1.3f, 1.1f);
		msRedAnim = msRedPfb.GetComponent<AnimationController>();

		// アンドロイドガチャ以外はポーン出現時のエフェクトを生成
		if(gachaId != GameUtility.GachaId.NormalAndroid)
		{
			// The circle is built only for ids other than NormalAndroid, and isNotice selects
			// GachaCircle2 over GachaCircle. Otherwise circleEffect stays null, which
			// StartAnimation and ShotFinish check before using it.
			var circlePfb = MenuFactory.Instance.CreateEffect(lotteryResult.isNotice ? MenuEffect.GachaCircle2 : MenuEffect.GachaCircle);
			circlePfb.transform.parent = circleAnchor.transform;
			circlePfb.transform.localPosition = Vector3.zero;
			circleEffect = circlePfb.GetComponent<EffectController>();
		}

		layer1.SetActive(false);

		// どのパネルを使用するか
		if(gachaId == GameUtility.GachaId.NormalAndroid)
		{
			// NormalAndroid uses normalPanel, the two 11-pull ids use rare11Panel, and every other
			// id uses rarePanel. Whichever panel is chosen receives StartAnimation as its trigger.
			normalPanelObj.SetActive(true);
			normalPanel.SetUp(StartAnimation);
		}
		else
		{
			if(gachaId == GameUtility.GachaId.Rare11Android || gachaId == GameUtility.GachaId.Special11Android)
			{
				rare11PanelObj.SetActive(true);
				rare11Panel.SetUp(StartAnimation);
			}
			else
			{
				rarePanelObj.SetActive(true);
				rarePanel.SetUp(StartAnimation);
			}
		}

		gachaPawnWindowObj.SetActive(false);

		CreateNewUnitInfo();
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		// Advances the red square's slide each frame while HitThunder has isThunderHitAnimation
		// set.
		ThunderHitAnimation(deltaTime);
	}

	void OnDisable()
	{
	}

	#endregion

	/// <summary>
	/// 魔法陣アニメーション名を取得
	/// </summary>
	private string GetMsName(GameUtility.GachaId _gachaId)
	{
		// Maps the gacha id to the middle token of magic-square animation names. For example,
		// Rare11Android gives "event", so StartAnimation plays "ms_event_in", or "ms_event_n_in"
		// when a notice plays. Ids not listed fall back to "rea".
		switch (_gachaId)
		{
			case GameUtility.GachaId.NormalAndroid:
				return "normal";

			case GameUtility.GachaId.RareAndroid:
			case GameUtility.GachaId.SpecialAndroid:
				return "rea";

			case GameUtility.GachaId.Rare11Android:
			case GameUtility.GachaId.Special11Android:
				return "event";
			
			default:
				return "rea";
		}
	}

	/// <summary>
	/// ガチャ抽選演出の倍確などの結果を決めるメソッド
	/// 今後変更の可能性あり
	/// </summary>
	private GachaLotteryResultModel LotteryAnimation(GachaRunResultModel result)
	{
		var model = new GachaLotteryResultModel();
		var user = UserManager.Instance.User;

		// The field is set here because LotteryNotice and LotteryMiddleLate read it, and Start
		// calls this method before it assigns gachaId itself.
		this.gachaId = MenuManager.Instance.gachaSelectedId;

		// 引かれたユニットの最少レア
		var minimumRarity = result.MinimumRarity;
		// 当たりレアのキャラリスト
		var silverPawnIndexes = new List<int>();
		// 7以下で当たりのキャラリスト
		var pawnIndexes = new List<int>();

		for(int i = 0, count = result.units.Length; i < count; i++)
		{
			UnitMasterModel unitMaster = MasterManager.Instance.GetUnit(result.units[i].mid);
			// Example: with minimum rarity 5 and units of rarity 4, 6 and 7, pawnIndexes becomes
			// [1] and silverPawnIndexes becomes [2]. With minimum 6 only the rarity-7 unit counts,
			// and with minimum 7 or more no unit is a hit.
			if(IsPawnHit(unitMaster.rarity, minimumRarity))
			{
				if(7 <= unitMaster.rarity)
				{
					silverPawnIndexes.Add(i);
				}
				else
				{
					pawnIndexes.Add(i);
				}
			}
		}

		// 当たりのポーン数
		var hitPawnCount = silverPawnIndexes.Count + pawnIndexes.Count;
		// 当たりが存在するか？
		var containsHit = 0 < hitPawnCount;
		// 当たり最上位のレアが、レア7以上を含んでいるか？
		var containsRarity7Hit = 0 < silverPawnIndexes.Count;

		// 告知あり？ なし？
		model.isNotice = LotteryNotice(minimumRarity, containsHit);
		// 中盤から終盤のうちの、中盤の値を抽選
		model.middleLateResult = LotteryMiddleLate(containsHit, containsRarity7Hit, model.isNotice);

		if(model.IsThunder || model.IsExplosion)
		{
			// 中盤から終盤のパターンに突入したらダミーキャラクターの抽選を行う
			// ダミーキャラは最大3人
			model.dummyPawns = new Dictionary<int, DummyPawnType>();
			// An integer Random.Range excludes its upper bound, so the dummy count runs from 1 to
			// min(hitPawnCount, 3); for example, 2 hits give Range(1, 3), which returns 1 or 2. A
			// Thunder or Explosion result requires a hit, so hitPawnCount is at least 1 and the
			// range is never empty.
			var dummyPawnMax = UnityEngine.Random.Range(1, Math.Min(hitPawnCount + 1, DUMMY_PAWN_MAX + 1));

			// まずはレア目以上に何かをつける
			silverPawnIndexes.Shuffle();
			// Rarity-7 hits are used first, in shuffled order, and each one gets a super variant
			// because isRarity7 is passed as true.
			for(int i = 0, count = Math.Min(silverPawnIndexes.Count, dummyPawnMax); i < count; i++)
			{
				model.dummyPawns.Add(
					silverPawnIndexes[i], 
					LotteryDummyPawnType(model.middleLateResult, minimumRarity, true));
			}

			// ダミー演出対象がダミー対象者数に満たなかったら
			var nonGoldCount = dummyPawnMax - model.dummyPawns.Count;
			// ダミー演出対象者がここでも満たないことは基本あり得ない
			if(0 < nonGoldCount)
			{
				pawnIndexes.Shuffle();
				for(int i = 0; i < nonGoldCount; i++)
				{
					model.dummyPawns.Add(
						pawnIndexes[i],
						LotteryDummyPawnType(model.middleLateResult, minimumRarity, false));
				}
			}
		}

		for(int i = 0, count = result.units.Length; i < count; i++)
		{
			// Pawns are created in draw order, so the unit index i is also the key used in
			// dummyPawns and the index handed to each pawn.
			UnitModel userUnit = user.GetUnit(result.units[i].muid);

			// pawnQueに ガチャキャラに送る情報を登録しておく
			// Dequeすると押し出されて出てくるようになっています
			pawnQue.Enqueue(CreatePawn(i, userUnit.Uid, userUnit.RarityRank, userUnit.BadgeOneId, model.GetDummyPawnType(i)));
		}

		return model;
	}

	/// <summary>
	/// 告知あり？ なし？を抽選するメソッド
	/// </summary>
	private bool LotteryNotice(int tableMinimumRarity, bool containsHit)
	{
		// The checks run in priority order. RealTtime always gets a notice and NormalAndroid never
		// does. A table minimum of 6 or more forces a notice, no hit rules one out, and otherwise
		// it is a 50/50 roll, because Range(0, 100) yields 0 to 99.
		if(gachaId == GameUtility.GachaId.RealTtime)
		{
			return true;
		}
		if(gachaId == GameUtility.GachaId.NormalAndroid)
		{
			return false;
		}

		// レアリティ6でガチャを引くと筐体テーブル最低保証が6になっているのでこれは何がなんでも告知あり
		if(6 <= tableMinimumRarity)
		{
			return true;
		}

		// 当たりがないなら告知なし
		if(!containsHit)
		{
			return false;
		}

		// 自然演出であてられているなら50%の確率で倍確演出入る
		return UnityEngine.Random.Range(0, 100) < 50;
	}

	/// <summary>
	/// 中盤から終盤のうちの、中盤の値を抽選するメソッド
	/// </summary>
	private GachaAnimationType LotteryMiddleLate(bool containsHit, bool containsRarity7Hit, bool isNotice)
	{
		// Returns None for NormalAndroid, for a draw with no hit, or for a notice without a
		// rarity-7 hit. A single draw that gets past these checks is always Thunder. A multi draw
		// is Thunder on rolls 0 to 59 of 0 to 99, which is 60%, and Explosion otherwise.
		if(gachaId == GameUtility.GachaId.NormalAndroid)
		{
			// アンドロイドガチャは自然演出とBGだけなので、中盤抽選を行う意味がない
			return GachaAnimationType.None;
		}

		if(!containsHit)
		{
			// 当たりがないならNone（自然）
			return GachaAnimationType.None;
		}

		if(!containsRarity7Hit && isNotice)
		{
			// echoの不明瞭　レア目けてないのにnoticeがtrueだったら部分か上乗をしない
			return GachaAnimationType.None;
		}

		if(isSingle)
		{
			// 単発は部分潤転のがせっかく暑くなる
			return GachaAnimationType.Thunder;
		}

		// ガチャの結果の抽選
		var isThunder = UnityEngine.Random.Range(0, 100) < 60;
		return isThunder
			? GachaAnimationType.Thunder
			: GachaAnimationType.Explosion;
	}

	/// <summary>
	/// ダミーのポーンタイプを決定する
	/// </summary>
	private DummyPawnType LotteryDummyPawnType(
		GachaAnimationType middleLateResult,
		int tableMinimumRarity,
		bool isRarity7)
	{
		// 部分潤転演出の場合、引かれたユニットの内、3人までダミーを出現させる
		if(middleLateResult == GachaAnimationType.Thunder)
		{
			// Both branches follow the same order: a rarity-7 hit gets the super type, a table
			// minimum of 5 or more gets the plain type, and anything else gets SilverToGold 40% of
			// the time. Example under Thunder: with minimum 4 and a lower hit, a roll of 25 gives
			// SilverToGold and a roll of 70 gives Thunder.
			if(isRarity7)
			{
				return DummyPawnType.SuperThunder;
			}
			if(5 <= tableMinimumRarity)
			{
				return DummyPawnType.Thunder;
			}

			// 上記から溢れた場合は、部分潤転済みの金コマか銀コマが湧き始める
			var isSilverToGold = UnityEngine.Random.Range(0, 100) < 40;
			return isSilverToGold
				? DummyPawnType.SilverToGold
				: DummyPawnType.Thunder;
		}

		// 上乗潤転演出の場合
		if(middleLateResult == GachaAnimationType.Explosion)
		{
			if(isRarity7)
			{
				return DummyPawnType.SuperExplosion;
			}
			if(5 <= tableMinimumRarity)
			{
				return DummyPawnType.Explosion;
			}

			// 上記から溢れた場合は、上乗潤転済みの金コマか銀コマが湧き始める
			var isSilverToGold = UnityEngine.Random.Range(0, 100) < 40;
			return isSilverToGold 
				? DummyPawnType.SilverToGold
				: DummyPawnType.Explosion;
		}

		// Reached only for None. LotteryAnimation never calls this method in that case, because it
		// picks dummies only for Thunder or Explosion.
		return DummyPawnType.None;
	}

	/// <summary>
	/// 新しいユニットを取得した際に出すウインドウを生成する
	/// </summary>
	private void CreateNewUnitInfo()
	{
		GameObject unitGetCutInViewObj = Instantiate(unitGetCutInViewPrefab) as GameObject;
		// Instantiate leaves the copy at the root, so it is reparented onto the anchor and its
		// local position is zeroed.
		unitGetCutInViewObj.transform.parent = unitGetCutInViewAnchor.transform;
		unitGetCutInViewObj.transform.localPosition = Vector3.zero;
		unitGetCutInView = unitGetCutInViewObj.GetComponent<UnitGetCutinViewController>();
	}

	private GameObject CreatePawn(
		int i,
		int uid,
		GameUtility.RarityRank rank,
		int badgeId,
		DummyPawnType dummyType)
	{
		// 変数iが0の時は1つ目なのでStart位置に
		GameObject start;
		// Unit 0 always takes slot 0, the front position. Each later unit retries random slots
		// from 1 to Length - 1 until one is not yet in createdPawnPos, so every slot is used at
		// most once. This requires the draw to hold no more units than pawnStartPositions has
		// entries.
		int index = 0;
		if(i == 0)
		{
			index = 0;
			start = pawnStartPositions[index];
			createdPawnPos.Add(index, start);
		}
		else
		{
			// それ以外のキャラは手前演出位置以外からランダムで生成する
			// pawnStartPositions[0]は手前演出位置
			do
			{
				index = UnityEngine.Random.Range(1, pawnStartPositions.Length);
			} while(createdPawnPos.ContainsKey(index));
			start = pawnStartPositions[index];
			createdPawnPos.Add(index, start);
		}
		
		var pawnObj = MenuFactory.Instance.CreateGachaPawn(rank);
		pawnObj.transform.parent = start.transform;
		pawnObj.transform.localPosition = Vector3.zero;
		
		GameUtility.ChangeLayersRecursively(pawnObj, start.layer);
		var pawn = pawnObj.GetComponent<GachaPawnController>();

		// The end point comes from pawnEndPositions at the same slot index, so the two arrays must
		// line up. The pawn receives OnStartThunder as its callback, together with i, the unit
		// index that the dummy map is keyed by.
		pawn.SetUp(
			uid,
			pawnEndPositions[index].transform.localPosition,
			badgeId,
			dummyType,
			OnStartThunder,
			i
		);

		return pawnObj;
	}

	/// <summary>
	/// アンドロイドガチャ以外で再生される赤魔法陣
	/// 前後しても良いので変数渡し
	/// </summary>
	private void PlayRedMagicSquare()
	{
		// Plays the red square's entry animation and queues its idle. RareAndroid and
		// SpecialAndroid use the "2" variants, for example "ms_rea_n_in2" then "ms_rea_n_idle2".
		// The 11-pull ids and any unlisted id use "ms_<name>_n_in", and NormalAndroid plays
		// nothing.
		switch (gachaId)
		{
			case GameUtility.GachaId.NormalAndroid:
				break;

			case GameUtility.GachaId.Rare11Android:
			case GameUtility.GachaId.Special11Android:
				msRedAnim.Play("ms_" + GetMsName(gachaId) + "_n_in");
				msRedAnim.PushAnim("ms_" + GetMsName(gachaId) + "_n_idle");
				break;

			// レアガチャは赤魔法陣を光らせる演出が2種類、存在しているため。そのための_n_in2
			case GameUtility.GachaId.RareAndroid:
			case GameUtility.GachaId.SpecialAndroid:
				msRedAnim.Play("ms_" + GetMsName(gachaId) + "_n_in2");
				msRedAnim.PushAnim("ms_" + GetMsName(gachaId) + "_n_idle2");
				break;

			default:
				msRedAnim.Play("ms_" + GetMsName(gachaId) + "_n_in");
				msRedAnim.PushAnim("ms_" + GetMsName(gachaId) + "_n_idle");
				break;
		}
	}
	
	/// <summary>
	/// ガチャ排出演出終了時に赤魔法陣終了演出再生
	/// </summary>
	private void StopRedMagicSquare()
	{
		// Plays an exit only while the red square is playing. The exit name mirrors the entry
		// chosen in PlayRedMagicSquare, so the "2" variants close with "_n_out2".
		if (msRedAnim.Playing == true)
		{
			switch (gachaId)
			{
				case GameUtility.GachaId.NormalAndroid:
					break;

				case GameUtility.GachaId.Rare11Android:
				case GameUtility.GachaId.Special11Android:
					msRedAnim.PlayToDisable("ms_" + GetMsName(gachaId) + "_n_out");
					break;

				// レアガチャは赤魔法陣を光らせる演出が2種類、存在しているため。そのための_n_in2
				case GameUtility.GachaId.RareAndroid:
				case GameUtility.GachaId.SpecialAndroid:
					msRedAnim.PlayToDisable("ms_" + GetMsName(gachaId) + "_n_out2");
					break;

				default:
					msRedAnim.PlayToDisable("ms_" + GetMsName(gachaId) + "_n_out");
					break;
			}
		}
	}

	private void StartAnimation()
	{
		// Runs when the active panel triggers. The normal square's names get "_n" inserted when
		// isNotice is set, so it plays "ms_rea_n_in" instead of "ms_rea_in".
		layer1.SetActive(true);

		// 通常魔法陣 演出開始
		var no = lotteryResult.isNotice ? "_n" : string.Empty;
		msAnim.Play("ms_" + GetMsName(gachaId) + no + "_in");
		msAnim.PushAnim("ms_" + GetMsName(gachaId) + no + "_idle");

		// アンドロイガチャ以外赤アニメーションを再生
		PlayRedMagicSquare();

		if (circleEffect != null)
		{
			circleEffect.Play();
		}

		// 単発ガチャだったら少し遅らせてエフェクト出す
		if(isSingle)
		{
			// A single draw adds the floor light after 0.5 seconds and waits 2 seconds before the
			// first shot. Multi draws start shooting after 1 second.
			Invoke("PlayLightEffect", 0.5f);
		}

		if(gachaId == GameUtility.GachaId.Rare11Android || gachaId == GameUtility.GachaId.Special11Android)
		{
			SoundManager.Instance.PlayOneShot(elevenMagicSquareSE);
		}

		Invoke("PlayShots", isSingle ? 2f : 1f);
	}

	private void PlayLightEffect()
	{
		// ポーンが登場する時に下から登場する光のエフェクト
		var anchor = MenuFactory.Instance.CreateEffect(MenuEffect.GachaLight);
		// Attached to slot 0, which is where unit 0, the only pawn of a single draw, starts.
		anchor.transform.parent = pawnStartPositions[0].transform;
		anchor.transform.localPosition = Vector3.zero;
		
		var controller = anchor.GetComponent<EffectController>();
		controller.Play();
	}

	/// <summary>
	/// 0.2秒ごとに一体ずつポーンを出す
	/// </summary>
	private void PlayShots()
	{
		// Queueにあるポーンを先頭から出す
		if(0 < pawnQue.Count)
		{
			// Dequeパターン
			// Queueの先頭要素を返します
			// https://msdn.microsoft.com/ja-jp/library/7977ey2c.aspx

			var pawnObject = pawnQue.Dequeue();
			// Each call launches one pawn and reschedules itself 0.2 seconds later. The call after
			// the last pawn finds the queue empty and stops the chain.
			var ctl = pawnObject.GetComponent<GachaPawnController>();

			// Queueの最後のオブジェクトだった場合は、全てのポーンを表示させる
			if(pawnQue.Count == 0)
			{
				// Only the last pawn receives ShotFinish as its finish callback, and only when the
				// result is not Thunder. Under Thunder, OnStartThunder schedules ShotFinish
				// instead.
				if(lotteryResult.IsThunder)
				{
					// Thunderはもとの筐体にはないので、便宜的に作ったコールの流れ。
					ctl.Play(lotteryResult.isNotice, null);
				}
				else
				{
					ctl.Play(lotteryResult.isNotice, ShotFinish);
				}
			}
			else
			{
				ctl.Play(lotteryResult.isNotice, null);
			}

			// 発行済みポーンリストに追加
			shotedList.Add(ctl);

			// Queueに登録されたポーン数分だけ発射する
			Invoke("PlayShots", 0.2f);
		}
	}

	/// <summary>
	/// 最後の角度変更時にポーンを消去して、ユニットガチャ結果を表示する
	/// </summary>
	private void ShowUnitsResult()
	{
		// Shows the multi-draw results. It fills the window with the draw's units, a flag for
		// NormalAndroid, the shot pawns in launch order and the notice and explosion flags, then
		// slides the window in. After the slide, Show receives the per-unit cut-in, its hide
		// handler, and Back as the close handler.
		gachaPawnWindowObj.SetActive(true);

		var gachaRunResult = MenuManager.Instance.GachaResult;
		var isNotice = lotteryResult.isNotice;
		var isExplosion = lotteryResult.IsExplosion;

		gachaPawnWindow.Setup(
			gachaRunResult.units,
			gachaId == GameUtility.GachaId.NormalAndroid,
			shotedList.ToArray(),
			isNotice,
			isExplosion
		);

		var cutin = gachaPawnWindowObj.GetComponent<CutinController>();
		cutin.StartCutin(
			new Vector3(300, 0, 0),
			0.2f,
			() =>
			{
				gachaPawnWindow.Show(ShowUnitGetCutInView, ShowedUnitGetCutInView, Back);
				
			},
			0);
	}
	private void ShowUnitGetCutInView(int uid, Action callback)
	{
		// 新規ユニットの演出
		unitGetCutInView.Play(uid, gachaId != GameUtility.GachaId.NormalAndroid, callback, false, false, false, false, 0.3f);
	}
	private void ShowedUnitGetCutInView()
	{
		unitGetCutInView.gameObject.SetActive(false);
	}

	/// <summary>
	/// ガチャ結果の前にキャラが出現した後、自分の親ViewControllerにガチャ導入が終了したことを知らせるメソッド
	/// </summary>
	private void Back()
	{
		// Clearing whenEnd after the call makes any later Back do nothing, so the parent is
		// notified a single time.
		if(whenEnd != null)
		{
			whenEnd();
			whenEnd = null;
		}
	}

	private void OnStartThunder(GachaPawnController pawn)
	{
		Debug.Log("OnStartThunder:" + pawn.PawnIndex);
		
		// Plays thunder for Thunder and SuperThunder dummies, and for SilverToGold only when the
		// result is not Explosion. HitThunder then upgrades that pawn 0.2 seconds later. Under a
		// Thunder result, the pawn with the last unit index also schedules ShotFinish 1 second
		// later.
		var dummyType = lotteryResult.GetDummyPawnType(pawn.PawnIndex);

		if(dummyType == DummyPawnType.Thunder ||
			dummyType == DummyPawnType.SuperThunder ||
			(dummyType == DummyPawnType.SilverToGold &&　!lotteryResult.IsExplosion))
		{
			// 現在出現しているポーンから部分潤転を発行する
			PlayThunder(pawn);

			// 2種類の当たり抽選時に呼び出されるコード
			StartCoroutine(HitThunder(pawn, 0.2f));
		}

		var gachaRunResult = MenuManager.Instance.GachaResult;

		// 最後に出現したポーンならガチャ結果表示時に進行
		if(lotteryResult.middleLateResult == GachaAnimationType.Thunder && pawn.PawnIndex == (gachaRunResult.units.Length - 1))
		{
			float time = 1f;
			Invoke("ShotFinish", time);
		}
	}

	/// <summary>
	/// ダミーのポーンを含む部分潤転当たり抽選時にしようするメソッド
	/// </summary>
	private IEnumerator HitThunder(GachaPawnController pawn, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		// Setting isNotice here changes what later readers see: ShotFinish then closes the normal
		// square with its "_n" exit, and the results window receives a notice.
		lotteryResult.isNotice = true;

		// 中盤以降で当たりだったら部分潤転結果表示
		pawn.ShowBadge(true);

		// 部分潤転状態のレアリティに表示し直し
		pawn.SetRank(GameUtility.RarityRank.Gold);

		// 部分潤転結果を上乗せ
		if(pawn.DummyPawnType == DummyPawnType.SilverToGold)
		{
			// A SilverToGold pawn becomes Thunder on the pawn itself once it is shown as gold.
			pawn.DummyPawnType = DummyPawnType.Thunder;
		}

		pawn.TremblePawn();

		// The red square slide runs once at most, because isPlayMsRedAnim is set when
		// ThunderHitAnimation finishes and later hits then skip the reset to y = -1.
		if(!isPlayMsRedAnim)
		{
			msRedAnim.transform.localPosition = new Vector3(0, -1f, 0);
			isThunderHitAnimation = true;
		}
	}

	private void ThunderHitAnimation(float deltaTime)
	{
		if(!isThunderHitAnimation)
		{
			return;
		}

		// 魔法陣を中央まで動かす
		animationTimer += deltaTime;
		// Moves the red square from y = -1 to y = 1 over 0.4 seconds. For example, at
		// animationTimer 0.1 the rate is 0.25 and y is -0.5. At 0.4 or later it snaps to 1 and
		// marks the slide as played.
		if(animationTimer < 0.4f)
		{
			var rate = (animationTimer) / 0.4f;
			var y = Mathf.Lerp(-1f, 1f, rate);
			msRedAnim.transform.localPosition = new Vector3(0, y, 0);
		}
		else
		{
			msRedAnim.transform.localPosition = new Vector3(0, 1f, 0);
			isThunderHitAnimation = false;
			isPlayMsRedAnim = true;
		}
	}

	/// <summary>
	/// 部分潤転抽選した時に再生される音と演出
	/// </summary>
	private void PlayThunder(GachaPawnController pawn)
	{
		// ポーンにオブジェクト登録
		var thunderObj = pawn.IsSuperThunder ?
			MenuFactory.Instance.CreateGachaThunder2() :
			MenuFactory.Instance.CreateGachaThunder();
		thunderObj.transform.parent = pawn.transform;
		thunderObj.transform.localPosition = new Vector3(0, 0, 0);
		
		// スモークの再生
		var ac = thunderObj.GetComponent<AnimationController>();
		ac.Play(null, null);

		var thurnderCamera = layer1.GetComponentInChildren<Camera>();
		// Offsets the effect by the unit vector toward layer1's camera, scaled by -10, and then
		// turns the effect to face that camera.
		var cameraPos = thurnderCamera.transform.position - thunderObj.transform.position;
		cameraPos.Normalize();
		cameraPos *= -10f;
		thunderObj.transform.localPosition = new Vector3(cameraPos.x, cameraPos.y, cameraPos.z);
		thunderObj.transform.LookAt(thurnderCamera.transform.position);

		if(pawn.IsSuperThunder)
		{
			thnderEfc2List.Add(thunderObj);
		}
		else
		{
			thnderEfcList.Add(thunderObj);
		}
		
		// 雷落ちる音の再生
		var playThunderSe = pawn.IsSuperThunder ? superThunderSe : thunderSE;
		if(playThunderSe != null)
		{
			SoundManager.Instance.PlayOneShot(playThunderSe, 0.1f);
		}
		
		if(pawn.IsSuperThunder)
		{
			StartCoroutine(PlayCircleEffect(pawn));
		}
	}

	private void DestroyThunder()
	{
		// 雷系のエフェクトを削除
		for(int i = 0; i < thnderEfcList.Count; i++)
		{
			MenuFactory.Instance.DestroyGachaThunder(thnderEfcList[i]);
		}
		thnderEfcList.Clear();

		for(int i = 0; i < thnderEfc2List.Count; i++)
		{
			MenuFactory.Instance.DestroyGachaThunder2(thnderEfc2List[i]);
		}
		thnderEfc2List.Clear();
	}

	private void DestroyCharge()
	{
		// チャージエフェクトを削除
		for(int i = 0; i < chargeEfcList.Count; i++)
		{
			chargeEfcList[i].Remove();
		}
	}

	private void StopCharge()
	{
		for(int i = 0; i < chargeEfcList.Count; i++)
		{
			chargeEfcList[i].Stop();
		}
	}

	private void ShotFinish()
	{
		Debug.Log("ShotFinish");

		// 発行済みポーンオブジェクトを元の位置に返す
		int i = 0;
		// Every shot pawn hides, but only the last one gets a completion callback. For a single
		// draw that callback shows the cut-in; in the tutorial variant, the player's decision is
		// stored on MenuManager before Back. For a multi draw it opens the results window. In both
		// cases it then destroys the thunder and charge effects. If shotedList is empty, no
		// callback is attached.
		int shotedTailIdx = shotedList.Count - 1;
		foreach(var pawn in shotedList)
		{
			if(i == shotedTailIdx)
			{
				// 最後の一つを返したらウィンドウ表示へ
				pawn.Hide(isSingle,	() =>
				{
					if(isSingle)
					{
						// 仮出現演出
						if(GameManager.Instance.IsPlayTutorial == false)
						{
							ShowUnitGetCutInView(pawn.Uid, Back);
						}
						else
						{
							ShowTutorialUnitGetCutInView(pawn.Uid, (decided) =>
							{
								MenuManager.Instance.TutorialGachaDecided = decided;
								Back();
							});
						}
					}
					else
					{
						ShowUnitsResult();
					}

					DestroyThunder();

					DestroyCharge();
				});
			}
			else
			{
				pawn.Hide(isSingle, null);
			}
			i++;
		}

		// 背景のMS終了
		var ext = lotteryResult.isNotice ? "_n" : string.Empty;
		// The squares and the pawn circle close right away, without waiting for the pawns to
		// finish hiding. Charge effects are stopped only on multi draws.
		msAnim.PlayToDisable("ms_" + GetMsName(gachaId) + ext + "_out");

		StopRedMagicSquare();

		if(!isSingle)
		{
			StopCharge();
		}
		
		if(circleEffect != null)
		{
			circleEffect.Stop();
		}
	}

	/// <summary>
	/// 超部分潤転時にポーンにサークルエフェクトを出す
	/// </summary>
	private IEnumerator PlayCircleEffect(GachaPawnController pawn)
	{
		yield return new WaitForSeconds(0.12f);
		
		// ポーンが登場する時に下から登場する光のエフェクト
		var effectObj = MenuFactory.Instance.CreateEffect(MenuEffect.GachaCircle);
		// Moved onto GUILayer1 and placed 3 units along local -z under the pawn.
		GameUtility.ChangeLayersRecursively(effectObj, "GUILayer1");
		effectObj.transform.parent = pawn.transform;
		effectObj.transform.localPosition = new Vector3(0, 0, -3f);
		
		var effect = effectObj.GetComponent<EffectController>();
		effect.Play();
	}

	//色変更とか
	private void InitAnimColor()
	{
		// Sets every entry of the bone animation's mLastFinalColor array to opaque white (1, 1, 1,
		// 1).
		var boneAnim = msAnim.BoneAnim;

		for(int i = 0; i < boneAnim.mLastFinalColor.Length; i++)
		{
			boneAnim.mLastFinalColor[i].r = 1f;
			boneAnim.mLastFinalColor[i].g = 1f;
			boneAnim.mLastFinalColor[i].b = 1f;
			boneAnim.mLastFinalColor[i].a = 1f;
		}
	}

	/// <summary>
	/// 当たり抽選
	/// </summary>
	private bool IsPawnHit(int pawnRarity, int minimumRarity)
	{
		// レア7以上しか当たりがない場合は対象外
		if(7 <= minimumRarity)
		{
			// A floor of 7 or more gives no hits for any unit, so such draws never get Thunder,
			// Explosion or dummy pawns.
			return false;
		}

		// 金しか当たらない場合はそれ以上もありえない
		if(minimumRarity == 6)
		{
			return 7 <= pawnRarity;
		}

		// 6は金も当たる
		return 6 <= pawnRarity;
	}

	private void ShowTutorialUnitGetCutInView(int uid, Action<bool> callback)
	{
		// 新規ユニットの演出
		unitGetCutInView.PlayTutorial(uid, gachaId != GameUtility.GachaId.NormalAndroid, callback);
	}
}
