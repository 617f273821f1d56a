/*
 * Builds the battle scene's game objects from prefabs set in the inspector or handed to Build, and
 * for most kinds keeps a pool of inactive instances. Each pooled Create method pops an instance
 * from that kind's Stack or instantiates the prefab when the stack is empty, then sets parent,
 * transform and active state. The matching Destroy method parents the object under pool,
 * deactivates it and pushes it back. The Instance getter allocates every stack once, sizing many
 * of them from the prefab array lengths, so those arrays must already be filled on the component.
 * Stage backgrounds, foregrounds and banner animations are not pooled, and effects record a type
 * and id so DestroyEffect can find their stack.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// プレハブ生成の総合ファクトリ
/// 状況により各種ファクトリクラスに受け渡したり、ここ自体で生成も
/// </summary>
[System.Serializable]
public class GameFactory : AbstractFactory
{
	/// <summary>
	/// The four unit prefabs are chosen by GetUnitPrefab from the unit's side and size, and each
	/// has its own stack chosen the same way by GetUnitPool.
	/// </summary>
	[SerializeField]
	private GameObject playerUnitPrefab;
	[SerializeField]
	private GameObject enemyUnitPrefab;
	[SerializeField]
	private GameObject playerUnitLargePrefab;
	[SerializeField]
	private GameObject enemyUnitLargePrefab;

	/// <summary>
	/// All status icons share this one prefab and one stack; UnitStatusIconController.Build
	/// reconfigures an instance for its buff each time it is handed out.
	/// </summary>
	[SerializeField]
	private GameObject unitStatusIconPrefab;
	/// <summary>
	/// Indexed through GetHpIndex, so it needs four entries: stand 0 with size 0 uses entry 0,
	/// stand 1 with size 0 uses 1, stand 0 with size 1 uses 2, and stand 1 with size 1 uses 3.
	/// </summary>
	[SerializeField]
	private GameObject[] unitHpGaugePrefab;
	/// <summary>
	/// The attack, background and combo arrays are indexed by the GameUtility.Attr value, and the
	/// getter builds one stack per array entry.
	/// </summary>
	[SerializeField]
	private GameObject[] atkRightEffectPrefab;
	[SerializeField]
	private GameObject[] atkLeftEffectPrefab;
	[SerializeField]
	private GameObject[] atkBgEffectPrefab;
	[SerializeField]
	private GameObject[] atkCombo01EffectPrefab;
	/// <summary>
	/// Indexed by the SkillEmitterType value, so the array order must follow that enum.
	/// </summary>
	[SerializeField]
	private GameObject[] skillEmitterPrefab;
	/// <summary>
	/// Indexed by the AnimationEffectType value; spriteEffectPrefab below is indexed the same way
	/// by SpriteEffectType.
	/// </summary>
	[SerializeField]
	private GameObject[] animEffPrefab;
	[SerializeField]
	private GameObject[] spriteEffectPrefab;
	/// <summary>
	/// Indexed by attribute plus 5 × (level − 1), so the entries are laid out in blocks of five per
	/// skill level.
	/// </summary>
	[SerializeField]
	private GameObject[] skillAtkEffectPrefab;
	/// <summary>
	/// Indexed by GameUtility.GetBuffTypeIndex. A null entry makes the Create method return null,
	/// and the stacks are sized by BuffType.End, not by this array's length.
	/// </summary>
	[SerializeField]
	private GameObject[] buffEffectPrefab;
	[SerializeField]
	private GameObject[] buffTurnEffectPrefab;
	/// <summary>
	/// Indexed by the GameEffect value; CreateEffect also copies each entry's scale and rotation
	/// onto reused instances.
	/// </summary>
	[SerializeField]
	private GameObject[] effectPrefab;
	/// <summary>
	/// Indexed by SkillController.SkillEffectType. These are instantiated fresh on every call and
	/// never pooled.
	/// </summary>
	[SerializeField]
	private GameObject[] skillEffect;
	/// <summary>
	/// Indexed by the GameText value, with one stack per entry.
	/// </summary>
	[SerializeField]
	private GameObject[] textPrefab;
	/// <summary>
	/// Indexed by the GameUtility.DropItem value. Its stacks are fixed at eight in the getter, not
	/// taken from this array's length.
	/// </summary>
	[SerializeField]
	private GameObject[] dropItemPrefabs;

	[SerializeField]
	private GameObject strongIconPrefab;

	// 還魂の追加演出
	[SerializeField]
	private GameObject soulBootAnimationPrefab;

	/// <summary>
	/// Indexed by the aim of the field item's master record; the stacks are sized by
	/// FieldItemAim.Num.
	/// </summary>
	[SerializeField]
	private GameObject[] fieldItemPrefab;
	[SerializeField]
	private GameObject fieldItem4UnitPrefab;
	[SerializeField]
	private GameObject fieldObjPrefab;
	[SerializeField]
	private GameObject slatePrefab;
	[SerializeField]
	private GameObject fieldPrefab;
	/// <summary>
	/// The BP fever and overkill prefabs are instantiated on every call and have no pool.
	/// </summary>
	[SerializeField]
	private GameObject bpFeverPrefab;

	[SerializeField]
	private GameObject overkillPrefab;

	/// <summary>
	/// Both large-unit change arrays are read at attribute value plus one; the R array is used when
	/// goToReturn is true.
	/// </summary>
	[SerializeField]
	private GameObject[] lUnitChangePrefab;
	[SerializeField]
	private GameObject[] lUnitRChangePrefab;

	/// <summary>
	/// スタックした味方ユニット
	/// </summary>
	private Stack<GameObject> playerUnitStack;
	/// <summary>
	/// スタックした敵ユニット
	/// </summary>
	private Stack<GameObject> enemyUnitStack;
	/// <summary>
	/// スタックした味方大ユニット
	/// </summary>
	private Stack<GameObject> playerLargeUnitStack;
	/// <summary>
	/// スタックした敵大ユニット
	/// </summary>
	private Stack<GameObject> enemyLargeUnitStack;

	/// <summary>
	/// スタックしたユニットステータスアイコン
	/// </summary>
	private Stack<GameObject> unitStatusIconStack;
	/// <summary>
	/// スタックしたユニットHPゲージ
	/// </summary>
	private Stack<GameObject>[] unitHpStackArray;
	/// <summary>
	/// スタックしたアニメーションエフェクト
	/// </summary>
	private Stack<GameObject>[] animEffStack;
	/// <summary>
	/// スタックしたスプライトエフェクト
	/// </summary>
	private Stack<GameObject>[] spEffStack;
	/// <summary>
	/// スタックした攻撃エフェクト
	/// </summary>
	private Stack<GameObject>[] atkRightEffectStackArray;
	/// <summary>
	/// Left-facing counterpart of the stack array above, indexed by the same attribute values as
	/// atkLeftEffectPrefab.
	/// </summary>
	private Stack<GameObject>[] atkLeftEffectStackArray;
	/// <summary>
	/// 攻撃エフェクト背景
	/// </summary>
	private Stack<GameObject>[] atkBgEffectStackArray;
	/// <summary>
	/// スタックした攻撃コンボエフェクト
	/// </summary>
	private Stack<GameObject>[] atkCombo01EffectStackArray;
	/// <summary>
	/// スタックしたスキルのエミッタ
	/// </summary>
	private Stack<GameObject>[] skillEmitterStackArray;
	/// <summary>
	/// スタックしたスキル攻撃エフェクト
	/// </summary>
	private Stack<GameObject>[] skillAtkEffectStackArray;
	/// <summary>
	/// スタックしたバフエフェクト
	/// </summary>
	private Stack<GameObject>[] buffEffectStackArray;
	/// <summary>
	/// スタックしたバフターンエフェクト
	/// </summary>
	private Stack<GameObject>[] buffTurnEffectStackArray;
	/// <summary>
	/// スタックしたエフェクト
	/// </summary>
	private Stack<GameObject>[] effectStackArray;
	/// <summary>
	/// スタックした大ユニット変化エフェクト
	/// </summary>
	private Stack<GameObject>[] lUnitChangeStackArray;
	/// <summary>
	/// Stacks for the goToReturn variant of the large-unit change effect, parallel to
	/// lUnitChangeStackArray.
	/// </summary>
	private Stack<GameObject>[] lUnitRChangeStackArray;
	/// <summary>
	/// These values are written to EffectController.Type when an effect is first instantiated, and
	/// DestroyEffect switches on them to pick the stack array. Any value without its own case,
	/// Normal included, falls through to effectStackArray.
	/// </summary>
	private enum EffectType
	{
		AtkL,
		AtkR,
		AtkCriL,
		AtkCriR,
		AtkBg,
		AtkCombo,
		SkillAtk,
		Buff,
		BuffTurn,
		LUnitChange,
		LUnitRChange,
		Normal
	}
	/// <summary>
	/// ゲームテキスト
	/// </summary>
	private Stack<GameObject>[] textStackArray;
	/// <summary>
	/// ドロップアイテム
	/// </summary>
	private Stack<GameObject>[] dropItemArray;
	/// <summary>
	/// スタックした属性強化アイコン
	/// </summary>
	private Stack<GameObject> strongIconStack;
	/// <summary>
	/// スタックした還魂の追加演出
	/// </summary>
	private Stack<GameObject> soulBootStack;
	/// <summary>
	/// スタックしたフィールドアイテム
	/// </summary>
	private Stack<GameObject>[] fieldItemStackArray;
	/// <summary>
	/// スタックしたフィールドアイテム（ユニットタイプ用）
	/// </summary>
	private Stack<GameObject> fieldItem4UnitStack;
	/// <summary>
	/// スタックしたフィールドオブジェクト
	/// </summary>
	private Stack<GameObject> fieldObjStack;
	/// <summary>
	/// スタックした泥板
	/// </summary>
	private Stack<GameObject> slateStack;
	/// <summary>
	/// スタックしたフィールド
	/// </summary>
	private Stack<GameObject> fieldStack;

	/// <summary>
	/// スキルエミッタのタイプ
	/// </summary>
	public enum SkillEmitterType
	{
		/// <summary>
		/// The numeric value of each member indexes both skillEmitterPrefab and
		/// skillEmitterStackArray.
		/// </summary>
		Co11,
		Co12,
		HomingObj,
		Co005y
	}

	/// <summary>
	/// ステージ画像のプレハブ
	/// </summary>
	private Dictionary<int, tk2dSpriteCollectionData> stageSprite;

	/// <summary>
	/// ステージ画像の取得
	/// </summary>
	public tk2dSpriteCollectionData StageSprite(int stageId)
	{
		// Reads straight from the dictionary passed to Build, so an id that was not supplied
		// throws KeyNotFoundException. Before Build or after Dispose the dictionary is null.
		return stageSprite[stageId];
	}

	/// <summary>
	/// ステージアニメーションのプレハブ
	/// </summary>
	Dictionary<int, GameObject> stagePrefab;
	/// <summary>
	/// Foreground animations keyed by stage id; CreateStageFore checks for the key before indexing.
	/// </summary>
	Dictionary<int, GameObject> stageForePrefab;

	/// <summary>
	/// 危険表示アニメーションのプレハブ
	/// </summary>
	GameObject stageWarningPrefab;
	/// <summary>
	/// These stage-specific prefabs come from Build. When one is null, its Create method falls back
	/// to the matching serialized current... field.
	/// </summary>
	GameObject stageZanTurnPrefab;
	GameObject stageTurnWarningPrefab;

	GameObject stageGameStartAnimPrefab;
	GameObject stageGameClearAnimPrefab;
	GameObject stageGameClearLightAnimPrefab;
	/// <summary>
	/// Unlike the prefabs above, this one has no serialized fallback, so CreateUnitChange returns
	/// null when Build was given null.
	/// </summary>
	GameObject stageUnitChangePrefab;
	/// <summary>
	/// Instantiated unpooled by CreateAwakenPt and moved to the GUI layer.
	/// </summary>
	[SerializeField]
	private GameObject awakenPtPrefab;

	/// <summary>
	/// ステージギミックのプレハブ
	/// </summary>
	GameObject stageGimmickPfb;

	/// <summary>
	/// スタックしたステージギミックオブジェクト
	/// </summary>
	Stack<GameObject> stageGimmickStack;

	/// <summary>
	/// ステージに依存しないプレハブ
	/// </summary>
	[SerializeField]
	private GameObject currentStageWarningAnimPrefab;
	/// <summary>
	/// Fallbacks for the turn-count and turn-warning banners, used when Build supplied null for
	/// them.
	/// </summary>
	[SerializeField]
	private GameObject currentStageZanTurnPrefab;
	[SerializeField]
	private GameObject currentStageTurnWarningPrefab;

	/// <summary>
	/// Fallbacks for the start, clear and clear-light animations.
	/// </summary>
	[SerializeField]
	private GameObject currentStageGameStartAnimPrefab;
	[SerializeField]
	private GameObject currentStageGameClearAnimPrefab;
	[SerializeField]
	private GameObject currentStageGameClearLightAnimPrefab;

	/// <summary>
	/// Used only when CreateStageZanTurn is called with isMpMode true; the stage-specific choice is
	/// then skipped.
	/// </summary>
	[SerializeField]
	private GameObject mpStageZanTurnPrefab;

	/// <summary>
	/// 再生中の背景アニメーション
	/// </summary>
	GameObject stageObject;
	/// <summary>
	/// Holds the stage id whose background is in stageObject; CreateStage returns null when asked
	/// for this same id.
	/// </summary>
	int currentStageId;

	/// <summary>
	/// 再生中の背景アニメーション
	/// </summary>
	GameObject stageForeObject;
	/// <summary>
	/// Plays the same role for the foreground object in stageForeObject.
	/// </summary>
	int currentStageForeId;

	/// <summary>
	/// コンボエフェクトのプレハブ
	/// </summary>
	[SerializeField]
	private GameObject[] comboEffectPrefab;

	/// <summary>
	/// プールしたオブジェクトの親
	/// </summary>
	[SerializeField]
	private GameObject pool;

	/// <summary>
	/// 効果音のテーブル
	/// </summary>
	Dictionary<int, AudioClip> seDic = new Dictionary<int, AudioClip>(UnityUtility.IntComparer);
	/// <summary>
	/// 静的な効果音の保存先
	/// </summary>
	public AudioClip[] seAry = new AudioClip[1];

	/// <summary>
	/// インスタンス
	/// </summary>
	static private GameFactory instance;

	/// <summary>
	/// ユニットステータスアイコンのタイプを参照するための値
	/// バフとデバフ毎にインデクスを分ける
	/// </summary>
	static int[,] indexs;

	private static string TAG = "GameFactory";

	/// <summary>
	/// コンボエフェクトのプレハブ取得
	/// </summary>
	public GameObject CreateComboEffect(int _index)
	{
		// When simple effects are on, no combo effect is made at all.
		if (GamePlayManager.Instance.EnableSimpleEffect)
			return null;

		// An index past the end of the array yields null rather than an exception.
		if (_index < comboEffectPrefab.Length)
		{
			// Not pooled. The controller is set to play and remove itself and flagged as not using
			// the factory, so the object is not handed back through DestroyEffect.
			var obj = GameObject.Instantiate(comboEffectPrefab[_index]);

			var ctrl = obj.GetComponent<EffectController>();
			ctrl.playAutomatically = true;
			ctrl.autoRemove = true;
			ctrl.useFactory = false;

			return obj;
		}

		return null;
	}

	/// <summary>
	/// Fixed-length tables read by GetCommonMaterial and GetCommonMesh through their enum values.
	/// </summary>
	public Material[] commonMaterials = new Material[32];
	public Mesh[] commonMeshs = new Mesh[6];

	/// <summary>
	/// インスタンス取得
	/// </summary>
	static public GameFactory Instance
	{
		get
		{
			// Lazy creation: GetDynamicFactory from the base class supplies the instance, and
			// every pool is then allocated once. Later calls just return the cached instance.
			if (instance == null) {
				instance = GetDynamicFactory<GameFactory>();

				instance.playerUnitStack = new Stack<GameObject>();
				instance.enemyUnitStack = new Stack<GameObject>();
				instance.playerLargeUnitStack = new Stack<GameObject>();
				instance.enemyLargeUnitStack = new Stack<GameObject>();
				instance.unitStatusIconStack = new Stack<GameObject>();
				// Four HP gauge stacks, matching the four results GetHpIndex can produce.
				instance.unitHpStackArray = new Stack<GameObject>[4];
				for (int i = 0; i < 4; ++i) {
					instance.unitHpStackArray[i] = new Stack<GameObject>();
				}
				// These sizes come from the serialized prefab arrays, so every index the matching
				// Create method accepts has a stack.
				int prefabCount = instance.animEffPrefab.Length;
				instance.animEffStack = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.animEffStack[i] = new Stack<GameObject>();
				}
				prefabCount = instance.spriteEffectPrefab.Length;
				instance.spEffStack = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.spEffStack[i] = new Stack<GameObject>();
				}
				prefabCount = instance.skillEmitterPrefab.Length;
				instance.skillEmitterStackArray = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.skillEmitterStackArray[i] = new Stack<GameObject>();
				}
				prefabCount = instance.atkRightEffectPrefab.Length;
				instance.atkRightEffectStackArray = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.atkRightEffectStackArray[i] = new Stack<GameObject>();
				}
				prefabCount = instance.atkLeftEffectPrefab.Length;
				instance.atkLeftEffectStackArray = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.atkLeftEffectStackArray[i] = new Stack<GameObject>();
				}
				prefabCount = instance.atkBgEffectPrefab.Length;
				instance.atkBgEffectStackArray = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.atkBgEffectStackArray[i] = new Stack<GameObject>();
				}
				prefabCount = instance.atkCombo01EffectPrefab.Length;
				instance.atkCombo01EffectStackArray = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.atkCombo01EffectStackArray[i] = new Stack<GameObject>();
				}
				prefabCount = instance.skillAtkEffectPrefab.Length;
				instance.skillAtkEffectStackArray = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.skillAtkEffectStackArray[i] = new Stack<GameObject>();
				}
				// The buff stacks are sized by BuffType.End, so index values from GetBuffTypeIndex
				// must stay below that count.
				instance.buffEffectStackArray = new Stack<GameObject>[(int)BuffType.End];
				for (int i = 0; i < (int)BuffType.End; ++i) {
					instance.buffEffectStackArray[i] = new Stack<GameObject>();
				}
				instance.buffTurnEffectStackArray = new Stack<GameObject>[(int)BuffType.End];
				for (int i = 0; i < (int)BuffType.End; ++i) {
					instance.buffTurnEffectStackArray[i] = new Stack<GameObject>();
				}
				instance.fieldItemStackArray = new Stack<GameObject>[(int)FieldItemAim.Num];
				for (int i = 0; i < (int)FieldItemAim.Num; ++i) {
					instance.fieldItemStackArray[i] = new Stack<GameObject>();
				}
				prefabCount = instance.lUnitChangePrefab.Length;
				instance.lUnitChangeStackArray = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.lUnitChangeStackArray[i] = new Stack<GameObject>();
				}
				prefabCount = instance.lUnitRChangePrefab.Length;
				instance.lUnitRChangeStackArray = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.lUnitRChangeStackArray[i] = new Stack<GameObject>();
				}
				prefabCount = instance.effectPrefab.Length;
				instance.effectStackArray = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.effectStackArray[i] = new Stack<GameObject>();
				}
				prefabCount = instance.textPrefab.Length;
				instance.textStackArray = new Stack<GameObject>[prefabCount];
				for (int i = 0; i < prefabCount; ++i) {
					instance.textStackArray[i] = new Stack<GameObject>();
				}
				// Eight drop-item stacks, independent of how many prefabs dropItemPrefabs holds.
				instance.dropItemArray = new Stack<GameObject>[8];
				for (int i = 0; i < 8; ++i) {
					instance.dropItemArray[i] = new Stack<GameObject>();
				}
				// These numbers are only starting capacities. A stack grows past them when more
				// objects are returned.
				instance.strongIconStack = new Stack<GameObject>(21);
				instance.soulBootStack = new Stack<GameObject>(25);
				instance.fieldStack = new Stack<GameObject>(50);
				instance.fieldItem4UnitStack = new Stack<GameObject>();
				instance.fieldObjStack = new Stack<GameObject>(25);
				instance.slateStack = new Stack<GameObject>(2);
				instance.stageGimmickStack = new Stack<GameObject>(4);
			}

			return instance;
		}
	}

	/// <summary>
	/// インスタンスが存在しているか
	/// </summary>
	static public bool IsNullInstance
	{
		get
		{
			// Callers can check for an instance here without triggering the lazy creation that
			// Instance would perform.
			return (instance == null);
		}
	}

	/// <summary>
	/// オブジェクトの破壊時に呼ばれる
	/// </summary>
	protected override void OnDestroy()
	{
		// Clearing the static reference lets the next Instance call create and initialise a new
		// factory.
		instance = null;
	}

	/// <summary>
	/// プレハブを作り、内容を各能力に設定
	/// </summary>
	public void Build(
		Dictionary<int, tk2dSpriteCollectionData> stageSpritePfb
		, Dictionary<int, GameObject> stageAnimPfb
		, Dictionary<int, GameObject> stageForeAnimPfb
		, GameObject stageWarningAnimPfb
		, GameObject stageZanTurnPfb
		, GameObject stageTurnWarningPfb
		, GameObject stageGameStartAnimPfb
		, GameObject stageGameClearAnimPfb
		, GameObject stageGameClearLightAnimPfb
		, GameObject stageUnitChangePfb
		, GameObject stageGimmickPfb
		)
	{
		// Only stores references and instantiates nothing. It must run before CreateStage,
		// CreateStageFore, CreateField, CreateFieldObj or StageSprite, which index these
		// dictionaries.
		stagePrefab = stageAnimPfb;
		stageForePrefab = stageForeAnimPfb;
		stageSprite = stageSpritePfb;

		this.stageWarningPrefab = stageWarningAnimPfb;
		this.stageZanTurnPrefab = stageZanTurnPfb;
		this.stageTurnWarningPrefab = stageTurnWarningPfb;

		this.stageGameStartAnimPrefab = stageGameStartAnimPfb;
		this.stageGameClearAnimPrefab = stageGameClearAnimPfb;
		this.stageGameClearLightAnimPrefab = stageGameClearLightAnimPfb;
		this.stageUnitChangePrefab = stageUnitChangePfb;

		this.stageGimmickPfb = stageGimmickPfb;
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public override void Dispose()
	{
		// Drops the pool containers only; the pooled GameObjects stay under pool and are not
		// destroyed here. Methods called on this object afterwards find null stacks.
		playerUnitStack = null;
		enemyUnitStack = null;
		playerLargeUnitStack = null;
		enemyLargeUnitStack = null;
		unitStatusIconStack = null;
		unitHpStackArray = null;
		animEffStack = null;
		spEffStack = null;
		atkRightEffectStackArray = null;
		atkLeftEffectStackArray = null;
		atkBgEffectStackArray = null;
		atkCombo01EffectStackArray = null;
		skillAtkEffectStackArray = null;
		buffEffectStackArray = null;
		buffTurnEffectStackArray = null;
		fieldItemStackArray = null;
		effectStackArray = null;
		textStackArray = null;
		dropItemArray = null;
		strongIconStack = null;
		soulBootStack = null;
		fieldObjStack = null;
		slateStack = null;
		fieldItem4UnitStack = null;
		fieldStack = null;

		stageSprite = null;
		stagePrefab = null;
		stageForePrefab = null;
		stageWarningPrefab = null;
		stageZanTurnPrefab = null;
		stageTurnWarningPrefab = null;
		stageGameStartAnimPrefab = null;
		stageGameClearAnimPrefab = null;
		stageGameClearLightAnimPrefab = null;
		stageUnitChangePrefab = null;
		stageGimmickPfb = null;
		stageGimmickStack = null;

		lUnitChangeStackArray = null;
		lUnitRChangeStackArray = null;

		stageObject = null;
		stageForeObject = null;

		// The SE table is cleared rather than nulled because it is created once at field
		// initialisation and the getter does not recreate it.
		seDic.Clear();

		root = null;

		// A later Instance call then builds a new factory with fresh stacks.
		instance = null;
	}

	/// <summary>
	/// オブジェクトのサイズを設定
	/// </summary>
	private void SetScale(GameObject obj)
	{
		// Uniform scale of 4 divided by GamePlayManager.F_COL; for example, a value of 8 gives 0.5
		// on every axis.
		obj.transform.localScale = Vector3.one * (4f / GamePlayManager.F_COL);
	}

	/// <summary>
	/// ユニット取得
	/// </summary>
	private GameObject GetUnitPrefab(GameUtility.UnitStand stand, GameUtility.Size size)
	{
		GameObject ret = null;

		// Side and size together pick one of the four unit prefabs; every non-normal size counts
		// as large.
		if (UnityUtility.isNormal(size)) {
			ret = UnityUtility.isPlayer(stand) ? playerUnitPrefab : enemyUnitPrefab;
		}
		else {
			ret = UnityUtility.isPlayer(stand) ? playerUnitLargePrefab : enemyUnitLargePrefab;
		}

		return ret;
	}

	/// <summary>
	/// ユニットを取得するスタック先を取得。
	/// </summary>
	private Stack<GameObject> GetUnitPool(GameUtility.UnitStand stand, GameUtility.Size size)
	{
		// Uses the same side and size split as GetUnitPrefab, so a unit built from a prefab is
		// always filed in that prefab's stack.
		Stack<GameObject> ret = null;

		if (UnityUtility.isNormal(size)) {
			ret = UnityUtility.isPlayer(stand) ? playerUnitStack : enemyUnitStack;
		}
		else {
			ret = UnityUtility.isPlayer(stand) ? playerLargeUnitStack : enemyLargeUnitStack;
		}

		return ret;
	}

	/// <summary>
	/// ユニットを事前に生成してスタックしておく
	/// </summary>
	public void CreateUnitBaseCache(GameUtility.UnitStand stand, GameUtility.Size size, int num)
	{
		// Pre-warms the pool. The objects get no model and no scale yet; CreateUnit applies both
		// when it hands one out. A num of zero or less does nothing.
		for (int i = 0; i < num; ++i) {

			GameObject obj = BuildUnit(stand, size);

			obj.transform.parent = pool.transform;
			obj.SetActive(false);

			Stack<GameObject> stack = GetUnitPool(stand, size);
			stack.Push(obj);
		}
	}

	/// <summary>
	/// ユニットプレハブを生成
	/// </summary>
	public GameObject CreateUnit(GameUnitModel model)
	{
		GameObject obj = null;

		Stack<GameObject> stack = GetUnitPool(model.Stand, model.Size);
		// A reused unit is reactivated here, while a new instance keeps the active state of its
		// prefab.
		if (stack.Count > 0) {
			obj = stack.Pop();

			obj.SetActive(true);
		}
		else {
			obj = BuildUnit(model.Stand, model.Size);
		}

		if (obj != null) {
			// Build must run with the model before AttachAfterBuild; scaling happens between the
			// two calls in BuiledUnit.
			obj.transform.parent = root[0].transform;

			BuiledUnit(obj, model);
		}

		return obj;
	}

	/// <summary>
	/// ユニットプレハブをビルドして返す
	/// </summary>
	private GameObject BuildUnit(GameUtility.UnitStand stand, GameUtility.Size size)
	{
		GameObject obj = GameObject.Instantiate(GetUnitPrefab(stand, size));

		return obj;
	}

	/// <summary>
	/// ユニットの初期化を行い、各種コンポーネントを取得したり初期化
	/// </summary>
	private void BuiledUnit(GameObject baseObj, GameUnitModel model)
	{
		UnitController unitCtrl = baseObj.GetComponent<UnitController>();

		unitCtrl.Build(model);
		SetScale(baseObj);

		unitCtrl.AttachAfterBuild();
	}

	/// <summary>
	/// ユニットの破棄
	/// </summary>
	public void DestroyUnit(GameObject obj)
	{
		// Null objects are ignored, and a missing pool means nothing is stashed.
		if (obj == null) {
			return;
		}
		if (this.pool == null) {
			return;
		}

		UnitController ctrl = obj.GetComponent<UnitController>();
		// StackObject marks a unit already returned, so a second call on it does not push it
		// twice; the flag is set just below before Dispose.
		if (ctrl.StackObject) {
			// 二重防止
			return;
		}

		obj.transform.parent = pool.transform;
		obj.transform.localPosition = Vector3.zero;
		ctrl.StackObject = true;
		ctrl.Dispose();

		// The stack is chosen from the controller's own Stand and Size, so the unit goes back to
		// the stack CreateUnit took it from.
		Stack<GameObject> stack = GetUnitPool(ctrl.Stand, ctrl.Size);
		stack.Push(obj);

		obj.SetActive(false);
	}

	/// <summary>
	/// ユニットのHPゲージ取得
	/// </summary>
	public GameObject CreateUnitHpGauge(GameUtility.UnitStand stand, GameUtility.Size size)
	{
		GameObject obj = null;

		// The same stand and size must be passed to DestroyUnitHpGauge, or the gauge ends up in
		// another kind's stack.
		int index = GetHpIndex(stand, size);

		Stack<GameObject> stack = unitHpStackArray[index];
		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			// The gauge is not reparented or positioned here; the caller is expected to do that.
			obj = GameObject.Instantiate(unitHpGaugePrefab[index]);
		}

		if (obj != null) {
			obj.SetActive(true);
		}
		return obj;
	}

	/// <summary>
	/// ユニットHPゲージの破棄
	/// </summary>
	public void DestroyUnitHpGauge(GameObject obj, GameUtility.UnitStand stand, GameUtility.Size size)
	{
		if (obj == null) {
			return;
		}
		if (this.pool == null) {
			return;
		}

		// Stand and size are not stored on the gauge, so the caller's values decide which stack
		// receives it.
		int index = GetHpIndex(stand, size);

		obj.transform.parent = pool.transform;
		obj.SetActive(false);

		Stack<GameObject> stack = unitHpStackArray[index];
		stack.Push(obj);
	}

	/// <summary>
	/// HPゲージ取得用のインデクス取得
	/// </summary>
	private int GetHpIndex(GameUtility.UnitStand stand, GameUtility.Size size)
	{
		// A static table shared by every instance and built on first use; stand picks the row and
		// size the column.
		if (indexs == null) {
			indexs = new int[,] { 
				{ 0, 2 }, { 1, 3 }
			};
		}

		// Only values 0 and 1 are valid for each argument; anything else throws
		// IndexOutOfRangeException.
		return indexs[(int)stand, (int)size];
	}

	/// <summary>
	/// ユニットステータスアイコン
	/// </summary>
	public GameObject CreateUnitStatusIcon(BuffType type, BuffTypeOnlyIcon iconOnlyType, bool isSeal)
	{
		GameObject obj = null;
		// All buff types share this one stack, because Build reconfigures the icon for its type
		// every time.
		if (unitStatusIconStack.Count > 0) {
			obj = unitStatusIconStack.Pop();
			obj.SetActive(true);
		}
		else {
			obj = GameObject.Instantiate(unitStatusIconPrefab);
		}

		if (obj != null) {
			UnitStatusIconController ctrl = obj.GetComponent<UnitStatusIconController>();
			ctrl.Build(type, iconOnlyType, isSeal);
			SetScale(obj);
		}

		return obj;
	}

	/// <summary>
	/// ユニットステータスアイコンの破棄
	/// </summary>
	public void DestroyUnitStatusIcon(GameObject obj)
	{
		if (obj == null) {
			return;
		}
		if (this.pool == null) {
			return;
		}

		obj.transform.parent = pool.transform;
		obj.SetActive(false);

		unitStatusIconStack.Push(obj);
	}

	/// <summary>
	/// アニメーションのエフェクト取得
	/// </summary>
	public GameObject CreateAnimationEffect(AnimationEffectType type)
	{
		GameObject obj = null;
		// The effect type value indexes both the stack and the prefab array.
		if (animEffStack[(int)type].Count > 0) {
			obj = animEffStack[(int)type].Pop();

			obj.SetActive(true);
		}
		else {
			obj = GameObject.Instantiate(animEffPrefab[(int)type]);
		}

		if (obj != null) {
			// The effect is placed at the origin of root[0], the container from the base class,
			// then activated and scaled.
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(true);

			SetScale(obj);
		}

		return obj;
	}

	/// <summary>
	/// アニメーションのエフェクトの破棄
	/// </summary>
	public void DestroyAnimationEffect(GameObject obj, AnimationEffectType type)
	{
		if (obj == null) {
			return;
		}
		if (this.pool == null) {
			return;
		}

		obj.transform.parent = pool.transform;
		obj.SetActive(false);

		animEffStack[(int)type].Push(obj);
	}

	/// <summary>
	/// スプライトのエフェクト取得
	/// </summary>
	public GameObject CreateSpriteEffect(SpriteEffectType type)
	{
		GameObject obj = null;
		// Sprite effects are neither reparented nor scaled here; the caller places them.
		if (spEffStack[(int)type].Count > 0) {
			obj = spEffStack[(int)type].Pop();

			obj.SetActive(true);
		}
		else {
			obj = GameObject.Instantiate(spriteEffectPrefab[(int)type]);
		}

		return obj;
	}

	/// <summary>
	/// スプライトのエフェクトの破棄
	/// </summary>
	public void DestroySpriteEffect(GameObject obj, SpriteEffectType type)
	{
		if (obj == null) {
			return;
		}
		if (this.pool == null) {
			return;
		}

		obj.transform.parent = pool.transform;
		obj.SetActive(false);

		spEffStack[(int)type].Push(obj);
	}

	/// <summary>
	/// スキルエミッタの取得
	/// </summary>
	public GameObject CreateSkillEmitter(SkillEmitterType emitterType)
	{
		GameObject obj = null;

		// Reused emitters come back in the state Deactive left them and are not reactivated here;
		// only their local position is reset.
		Stack<GameObject> skillEmitterStack = skillEmitterStackArray[(int)emitterType];
		if (skillEmitterStack.Count > 0) {
			// スタックに残っていたら、再利用する。
			obj = skillEmitterStack.Pop();
		}
		else {
			// 新規作成。
			GameObject prefab = skillEmitterPrefab[(int)emitterType];
			obj = GameObject.Instantiate(prefab);
		}
		if (obj != null) {
			obj.transform.localPosition = Vector3.zero;
		}
		return obj;
	}

	/// <summary>
	/// スキルエミッタの破棄。
	/// ゲーム終了時などに発生するので、NULLチェック
	/// </summary>
	public void DestroySkillEmitter(SkillEmitterType type, GameObject obj)
	{
		if (obj == null) {
			return;
		}
		if (this.pool == null) {
			return;
		}

		// The emitter is filed under the type the caller passes in, which must be the type it was
		// created with.
		obj.transform.parent = pool.transform;
		UnityUtility.Deactive(obj);

		// タイプに応じたスタックにしまう。
		skillEmitterStackArray[(int)type].Push(obj);
	}

	/// <summary>
	/// 攻撃エフェクトの取得
	/// </summary>
	public GameObject CreateAtkEffect(GameUtility.Attr attr, GameUtility.Dir dir)
	{
		GameObject obj = null;

		// Dir.Left selects the left arrays; every other direction uses the right ones.
		Stack<GameObject> stack =
			dir == GameUtility.Dir.Left ? atkLeftEffectStackArray[(int)attr] : atkRightEffectStackArray[(int)attr];

		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			GameObject pfb = dir == GameUtility.Dir.Left ? atkLeftEffectPrefab[(int)attr] : atkRightEffectPrefab[(int)attr];
			obj = GameObject.Instantiate(pfb);

			// Id and Type are set only on a new instance. They persist while it sits in the pool,
			// which lets DestroyEffect route it back.
			EffectController ctrl = obj.GetComponent<EffectController>();
			ctrl.Id = (int)attr;
			ctrl.Type = dir == GameUtility.Dir.Left ? (int)EffectType.AtkL : (int)EffectType.AtkR;
		}

		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			// The effect is returned inactive, so the caller must activate it when it should play.
			UnityUtility.Deactive(obj);
		}

		return obj;
	}

	/// <summary>
	/// 攻撃エフェクトの背景取得
	/// </summary>
	public GameObject CreateAtkBgEffect(GameUtility.Attr attr)
	{
		// In simple-effect mode no background is made, so callers must handle null.
		if (GamePlayManager.Instance.EnableSimpleEffect) {
			return null;
		}

		GameObject obj = null;

		Stack<GameObject> stack = atkBgEffectStackArray[(int)attr];
		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			GameObject pfb = atkBgEffectPrefab[(int)attr];
			obj = GameObject.Instantiate(pfb);

			EffectController ctrl = obj.GetComponent<EffectController>();
			ctrl.Id = (int)attr;
			ctrl.Type = (int)EffectType.AtkBg;
		}

		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			// The background is handed out active but at zero scale.
			obj.transform.localScale = Vector3.zero;
			obj.SetActive(true);
		}

		return obj;
	}

	/// <summary>
	/// 攻撃エフェクトのコンボ取得
	/// </summary>
	public GameObject CreateAtkComboEffect(GameUtility.Attr attr, int combo)
	{
		if (GamePlayManager.Instance.EnableSimpleEffect) {
			return null;
		}

		GameObject obj = null;
		// Below the threshold, outside the tutorial, obj stays null and null is returned. For
		// example, with ComboEffectStartNum at 3, a combo of 2 gets no effect.
		if (combo >= GameManager.Instance.ComboEffectStartNum || GameManager.Instance.IsPlayTutorial) {
			Stack<GameObject> stack = atkCombo01EffectStackArray[(int)attr];
			if (stack.Count > 0) {
				obj = stack.Pop();
			}
			else {
				GameObject pfb = atkCombo01EffectPrefab[(int)attr];
				obj = GameObject.Instantiate(pfb);

				EffectController ctrl = obj.GetComponent<EffectController>();
				ctrl.Id = (int)attr;
				ctrl.Type = (int)EffectType.AtkCombo;
			}
		}

		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			UnityUtility.Deactive(obj);
		}

		return obj;
	}

	/// <summary>
	/// スキル攻撃エフェクトの取得
	/// </summary>
	public GameObject CreateSkillAtkEffect(GameUtility.Attr attr, int lv)
	{
		GameObject obj = null;

		// A level below 1, or simple-effect mode, falls back to level 1.
		if (lv < 1 || GamePlayManager.Instance.EnableSimpleEffect) {
			lv = 1;
		}

		// Each level is a block of five entries. For example, level 3 with attribute value 2 gives
		// 5 × 2 + 2 = 12.
		int lvIndex = 5 * (lv - 1);

		Stack<GameObject> stack = skillAtkEffectStackArray[(int)attr + lvIndex];
		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			obj = GameObject.Instantiate(skillAtkEffectPrefab[(int)attr + lvIndex]);

			EffectController ctrl = obj.GetComponent<EffectController>();
			// The combined index is stored as Id, so DestroyEffect returns the object to that same
			// stack.
			ctrl.Id = (int)attr + lvIndex;
			ctrl.Type = (int)EffectType.SkillAtk;
		}

		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(true);
		}

		return obj;
	}

	/// <summary>
	/// バフエフェクトの取得
	/// </summary>
	public GameObject CreateBuffEffect(BuffType buff)
	{
		GameObject obj = null;

		int index = GameUtility.GetBuffTypeIndex(buff);
		Stack<GameObject> stack = buffEffectStackArray[index];
		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			GameObject pfb = buffEffectPrefab[index];
			// A buff with no prefab produces null, and nothing is pooled for it.
			if (pfb != null) {
				obj = GameObject.Instantiate(pfb);

				EffectController ctrl = obj.GetComponent<EffectController>();
				ctrl.Id = index;
				ctrl.Type = (int)EffectType.Buff;
			}
		}

		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(true);
		}

		return obj;
	}

	/// <summary>
	/// バフターンエフェクトの取得
	/// </summary>
	public GameObject CreateBuffTurnEffect(BuffType buff)
	{
		GameObject obj = null;

		// Same routing as CreateBuffEffect, using the turn-effect arrays and EffectType.BuffTurn.
		int index = GameUtility.GetBuffTypeIndex(buff);
		Stack<GameObject> stack = buffTurnEffectStackArray[index];
		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			GameObject pfb = buffTurnEffectPrefab[index];
			if (pfb != null) {
				obj = GameObject.Instantiate(pfb);

				EffectController ctrl = obj.GetComponent<EffectController>();
				ctrl.Id = index;
				ctrl.Type = (int)EffectType.BuffTurn;
			}
		}

		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(true);
		}

		return obj;
	}

	/// <summary>
	/// 大ユニット変化エフェクト取得
	/// </summary>
	public GameObject CreateLargeUnitChangeEffect(GameUtility.Attr attr, bool goToReturn = false)
	{
		GameObject obj;

		// The arrays are offset by one from the attribute, so attribute value 2 uses entry 3.
		int index = (int)attr + 1;
		// The stacks and prefabs for the return variant and the normal variant are kept separate,
		// and Type records which one was used.
		var stack = goToReturn ? lUnitRChangeStackArray[index] : lUnitChangeStackArray[index];
		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			var pfb = goToReturn ? lUnitRChangePrefab[index] : lUnitChangePrefab[index];
			obj = GameObject.Instantiate(pfb);

			EffectController ctrl = obj.GetComponent<EffectController>();
			ctrl.Id = index;
			ctrl.Type = goToReturn ? (int)EffectType.LUnitRChange : (int)EffectType.LUnitChange;
		}

		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(true);
		}

		return obj;
	}

	/// <summary>
	/// エフェクトの取得
	/// </summary>
	public GameObject CreateEffect(GameEffect kind)
	{
		GameObject obj = null;

		int index = (int)kind;
		Stack<GameObject> stack = effectStackArray[index];
		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			obj = GameObject.Instantiate(effectPrefab[index]);

			EffectController ctrl = obj.GetComponent<EffectController>();
			ctrl.Id = index;
			ctrl.Type = (int)EffectType.Normal;
		}

		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			// Scale and rotation are copied from the prefab because a reused instance may have
			// been changed during its last use.
			obj.transform.localScale = effectPrefab[index].transform.localScale;
			obj.transform.localRotation = effectPrefab[index].transform.localRotation;
			obj.SetActive(true);
		}

		return obj;
	}

	/// <summary>
	/// エフェクトの破棄
	/// </summary>
	public void DestroyEffect(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		// The controller is disposed first, then its Type and Id pick the stack. Both were set
		// when the object was first instantiated.
		EffectController ctrl = obj.GetComponent<EffectController>();
		ctrl.Dispose();

		Stack<GameObject> stack = null;
		switch (ctrl.Type) {
		case (int)EffectType.AtkL:
			stack = atkLeftEffectStackArray[ctrl.Id];
			break;
		case (int)EffectType.AtkR:
			stack = atkRightEffectStackArray[ctrl.Id];
			break;

		case (int)EffectType.AtkBg:
			stack = atkBgEffectStackArray[ctrl.Id];
			break;
		case (int)EffectType.AtkCombo:
			stack = atkCombo01EffectStackArray[ctrl.Id];
			break;

		case (int)EffectType.SkillAtk:
			stack = skillAtkEffectStackArray[ctrl.Id];
			break;

		case (int)EffectType.Buff:
			stack = buffEffectStackArray[ctrl.Id];
			break;

		case (int)EffectType.BuffTurn:
			stack = buffTurnEffectStackArray[ctrl.Id];
			break;

		case (int)EffectType.LUnitChange:
			stack = lUnitChangeStackArray[ctrl.Id];
			break;

		case (int)EffectType.LUnitRChange:
			stack = lUnitRChangeStackArray[ctrl.Id];
			break;

		default:
			stack = effectStackArray[ctrl.Id];
			break;
		}

		if (stack != null) {
			stack.Push(obj);
		}

		// Parked under pool at the origin and deactivated until the next Create call pops it.
		obj.transform.parent = pool.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.SetActive(false);

	}

	/// <summary>
	/// スキルエフェクトの取得
	/// </summary>
	public GameObject CreateSkillEffect(SkillController.SkillEffectType efcType)
	{
		// Returns null for a missing prefab. Otherwise the caller owns the new object, which never
		// enters a pool.
		GameObject pfb = skillEffect[(int)efcType];
		if (pfb == null) {
			return null;
		}

		// 正引きは再利用なしでいきます
		return GameObject.Instantiate(pfb);
	}

	/// <summary>
	/// ゲームテキスト生成
	/// </summary>
	public GameObject CreateGameText(GameText type, int prm = 0)
	{
		GameObject obj = null;

		Stack<GameObject> stack = textStackArray[(int)type];
		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			obj = GameObject.Instantiate(textPrefab[(int)type]);
		}

		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			// Rotation and scale are reset to identity first; SetScale then replaces the scale
			// with the board-based value.
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
			obj.SetActive(true);

			SetScale(obj);

			GameTextController ctrl = obj.GetComponent<GameTextController>();
			// Index is stored so DestroyGameText can find this text's stack again; prm is
			// forwarded to Build and defaults to 0.
			ctrl.Index = type;

			ctrl.Build(prm);
		}
		return obj;
	}

	/// <summary>
	/// ゲームテキスト破棄
	/// </summary>
	public void DestroyGameText(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		GameTextController ctrl = obj.GetComponent<GameTextController>();

		// The stack comes from the Index recorded by CreateGameText.
		Stack<GameObject> stack = textStackArray[(int)ctrl.Index];
		stack.Push(obj);

		obj.transform.parent = pool.transform;
		obj.SetActive(false);
	}

	/// <summary>
	/// ドロップアイテム取得
	/// </summary>
	public GameObject CreateDropItem(GameUtility.DropItem item, Transform parent, Vector3 pos)
	{
		GameObject obj = null;

		// The parent and local position come from the caller; the scale uses the same 4 / F_COL
		// formula as SetScale.
		Stack<GameObject> stack = dropItemArray[(int)item];
		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			obj = BuildDropItem(item);
		}

		if (obj != null) {
			obj.SetActive(true);
			obj.transform.parent = parent;
			obj.transform.localPosition = pos;

			obj.transform.localScale = Vector3.one * (4f / GamePlayManager.F_COL);
		}

		return obj;
	}

	/// <summary>
	/// ドロップアイテムプレハブをビルドして返す
	/// </summary>
	private GameObject BuildDropItem(GameUtility.DropItem item)
	{
		GameObject obj = GameObject.Instantiate(dropItemPrefabs[(int)item]);

		return obj;
	}

	/// <summary>
	/// ドロップアイテム破棄
	/// </summary>
	public void DestroyDropItem(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		DropItemController ctrl = obj.GetComponent<DropItemController>();

		// The stack is picked by DropItemController.Type. This class never sets it, so it must
		// match the DropItem the object was created for.
		Stack<GameObject> stack = dropItemArray[(int)ctrl.Type];

		obj.transform.parent = pool.transform;
		obj.transform.localPosition = Vector3.zero;
		// The scale is reset to one while pooled; CreateDropItem sets it again on reuse.
		obj.transform.localScale = Vector3.one;
		obj.SetActive(false);

		stack.Push(obj);
	}

	/// <summary>
	/// 還魂の追加演出取得
	/// </summary>
	public GameObject CreateSoulBootAnimation()
	{
		GameObject obj = null;
		// Not reparented on creation; the caller places the animation.
		if (soulBootStack.Count > 0) {
			obj = soulBootStack.Pop();
		}
		else {
			obj = GameObject.Instantiate(soulBootAnimationPrefab);
		}

		if (obj != null) {
			obj.SetActive(true);
			SetScale(obj);
		}

		return obj;
	}

	/// <summary>
	/// 還魂の追加演出破棄
	/// </summary>
	public void DestroySoulBootAnimation(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		obj.transform.parent = pool.transform;
		obj.SetActive(false);

		soulBootStack.Push(obj);
	}

	/// <summary>
	/// 属性強化アイコン取得
	/// </summary>
	public GameObject CreateStrongIcon()
	{
		GameObject obj = null;
		// Same pooling as the soul boot animation: activated and scaled on hand-out, with no
		// reparenting.
		if (strongIconStack.Count > 0) {
			obj = strongIconStack.Pop();
		}
		else {
			obj = GameObject.Instantiate(strongIconPrefab);
		}

		if (obj != null) {
			obj.SetActive(true);
			SetScale(obj);
		}

		return obj;
	}

	/// <summary>
	/// 属性強化アイコン破棄
	/// </summary>
	public void DestroyStrongIcon(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		obj.transform.parent = pool.transform;
		obj.SetActive(false);

		strongIconStack.Push(obj);
	}

	/// <summary>
	/// フィールドアイテム取得
	/// </summary>
	public GameObject CreateFieldItem(int id, bool visible, int unitUid = 0, int val = 0)
	{
		GameObject obj = null;

		// An unknown id returns null before any pool is touched. The record's aim selects both the
		// stack and the prefab.
		FieldItemMasterModel item = MasterManager.Instance.GetFieldItem(id);
		if (item == null) {
			return null;
		}

		Stack<GameObject> stack = fieldItemStackArray[(int)item.aim];
		if (stack.Count > 0) {
			obj = stack.Pop();
		}
		else {
			obj = GameObject.Instantiate(fieldItemPrefab[(int)item.aim]);
		}

		if (obj != null) {
			obj.SetActive(true);

			FieldItemController ctrl = obj.GetComponent<FieldItemController>();
			// Reused items are rebuilt each time with the master record, visibility and the
			// optional unit uid and value.
			ctrl.Build(item, visible, unitUid, val);
		}

		return obj;
	}

	/// <summary>
	/// フィールドアイテム破棄
	/// </summary>
	public void DestroyFieldItem(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		obj.transform.parent = pool.transform;
		obj.transform.localScale = Vector3.one;

		FieldItemController ctrl = obj.GetComponent<FieldItemController>();

		// The stack is picked by the controller's Aim, which is expected to hold the aim set by
		// Build.
		Stack<GameObject> stack = fieldItemStackArray[(int)ctrl.Aim];
		stack.Push(obj);

		ctrl.Dispose();
		obj.SetActive(false);
	}

	/// <summary>
	/// フィールドアイテム（ユニットタイプ用）取得
	/// </summary>
	public GameObject CreateFieldItem4Unit(int id, bool subTarget, int awakenVal = 0)
	{
		GameObject obj = null;
		// One shared stack serves every id, because Build reconfigures the item with its id,
		// sub-target flag and awaken value.
		if (fieldItem4UnitStack.Count > 0) {
			obj = fieldItem4UnitStack.Pop();
		}
		else {
			obj = GameObject.Instantiate(fieldItem4UnitPrefab);
		}

		if (obj != null) {
			obj.SetActive(true);

			SetScale(obj);

			FieldItemUnitController ctrl = obj.GetComponent<FieldItemUnitController>();
			ctrl.Build(id, subTarget, awakenVal);
		}

		return obj;
	}

	/// <summary>
	/// フィールドアイテム（ユニットタイプ用）破棄
	/// </summary>
	public void DestroyFieldItem4Unit(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		// The controller is disposed before the object is parked and pushed.
		FieldItemUnitController ctrl = obj.GetComponent<FieldItemUnitController>();

		ctrl.Dispose();

		obj.transform.parent = pool.transform;
		obj.SetActive(false);

		fieldItem4UnitStack.Push(obj);
	}

	/// <summary>
	/// フィールドオブジェクト取得
	/// </summary>
	public GameObject CreateFieldObj(int stageId, GameUtility.FieldObject id, int prm1, int prm2, int prm3, int col, int row, int lavaDamageTimes = 0, int lavaDamageUid = 0,int attr = 0)
	{
		GameObject obj = null;
		if (fieldObjStack.Count > 0) {
			obj = fieldObjStack.Pop();
		}
		else {
			obj = GameObject.Instantiate(fieldObjPrefab);
		}

		if (obj != null) {
			// Setup runs before activation and scaling, so the object is fully configured when it
			// turns active.
			SetupFieldObject(stageId, obj, id, prm1, prm2, prm3, col, row, lavaDamageTimes, lavaDamageUid, attr);
			obj.SetActive(true);

			SetScale(obj);
		}

		return obj;
	}

	/// <summary>
	/// フィールドオブジェクトの初期化
	/// </summary>
	private void SetupFieldObject(int stageId, GameObject obj, GameUtility.FieldObject id, int prm1, int prm2, int prm3, int col, int row, int lavaDamageTimes, int lavaDamageUid, int attr)
	{
		FieldObjController ctrl = obj.GetComponent<FieldObjController>();
		// StageSprite throws for a stage id that Build did not supply.
		ctrl.Build(stageId, id, prm1, prm2, prm3, StageSprite(stageId), col, row, lavaDamageTimes, lavaDamageUid, attr);
	}

	/// <summary>
	/// フィールドオブジェクト破棄
	/// </summary>
	public void DestroyFieldObj(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		obj.transform.parent = pool.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.SetActive(false);

		// Field objects share one stack, since each is rebuilt by SetupFieldObject when it is
		// reused.
		fieldObjStack.Push(obj);
	}

	/// <summary>
	/// ステージのアニメーション生成
	/// </summary>
	public GameObject CreateStage(int sId)
	{
		// The dictionary is indexed without a key check, so an id missing from Build throws
		// instead of returning null.
		GameObject pfb = stagePrefab[sId];

		if (pfb == null) {
			// 該当なし
			return null;
		}

		if (currentStageId == sId) {
			// 再生中
			return null;
		}

		// Only one background exists at a time. The old one is destroyed, not pooled, before the
		// new one is made.
		if (stageObject != null) {
			GameObject.Destroy(stageObject);
			stageObject = null;
		}

		currentStageId = sId;

		GameObject obj = GameObject.Instantiate(pfb);

		// The prefab must have an Animation component. Its automatic play is turned off so the
		// added AnimationController handles playback.
		Animation anim = obj.GetComponent<Animation>();
		anim.playAutomatically = false;

		AnimationController ctrl = obj.AddComponent<AnimationController>();
		ctrl.PlayAutomatically = true;

		stageObject = obj;

		return obj;
	}

	/// <summary>
	/// ステージのアニメーション生成
	/// </summary>
	public GameObject CreateStageFore(int sId)
	{
		// A stage without a foreground gets null rather than an exception.
		if (!stageForePrefab.ContainsKey(sId)) {
			return null;
		}

		GameObject pfb = stageForePrefab[sId];

		if (pfb == null) {
			// 該当なし
			return null;
		}

		if (currentStageForeId == sId) {
			// 再生中
			return null;
		}

		// As with CreateStage, the previous foreground is destroyed, and its id is replaced below.
		if (stageForeObject != null) {
			GameObject.Destroy(stageForeObject);
			stageForeObject = null;
		}

		currentStageForeId = sId;

		GameObject obj = GameObject.Instantiate(pfb);

		Animation anim = obj.GetComponent<Animation>();
		anim.playAutomatically = false;

		AnimationController ctrl = obj.AddComponent<AnimationController>();
		ctrl.PlayAutomatically = true;

		stageForeObject = obj;

		return obj;
	}

	/// <summary>
	/// 危険表示アニメーション取得
	/// </summary>
	public GameObject CreateStageWarning()
	{
		// Prefers the stage-specific warning prefab from Build and falls back to the serialized
		// one.
		GameObject argPfb = (stageWarningPrefab == null) ? currentStageWarningAnimPrefab : stageWarningPrefab;
		
		GameObject obj = GameObject.Instantiate(argPfb);

		Animation anim = obj.GetComponent<Animation>();
		if (anim != null) {
			anim.playAutomatically = false;

			// An AnimationController already on the prefab is reused instead of adding a second
			// one.
			AnimationController ctrl = obj.GetComponent<AnimationController>();
			if (ctrl == null) {
				ctrl = obj.AddComponent<AnimationController>();
			}
			ctrl.PlayAutomatically = false;

			// Sound clips raised by the animation are played through SoundManager as one-shots.
			ctrl.AttachSePlayer((AudioClip se) =>
			{
				SoundManager.Instance.PlayOneShot(se);
			});
		}

		// The whole hierarchy is moved to the GUI layer, unlike the start and clear animations,
		// which go to Game.
		GameUtility.ChangeLayersRecursively(obj, "GUI");

		return obj;
	}

	/// <summary>
	/// 残りTURN表示アニメーション取得
	/// </summary>
	public GameObject CreateStageZanTurn(bool isMpMode = false)
	{
		// Multiplayer mode always uses the dedicated prefab. Otherwise the stage prefab is used,
		// or the serialized fallback when it is null.
		var argPfb = isMpMode 
			? mpStageZanTurnPrefab 
			: (stageZanTurnPrefab == null) ? currentStageZanTurnPrefab : stageZanTurnPrefab;

		GameObject obj = GameObject.Instantiate(argPfb);

		GameUtility.ChangeLayersRecursively(obj, "GUI");

		return obj;
	}

	/// <summary>
	/// 「覚醒 1pt 進んだ」プレハブ取得
	/// </summary>
	public GameObject CreateAwakenPt()
	{
		GameObject obj = GameObject.Instantiate(awakenPtPrefab);

		GameUtility.ChangeLayersRecursively(obj, "GUI");

		return obj;
	}

	/// <summary>
	/// 残りTURN警告アニメーション取得
	/// </summary>
	public GameObject CreateStageTurnWarning()
	{
		// Same stage-then-fallback choice as the warning animation, with no controller setup.
		GameObject argPfb = (stageTurnWarningPrefab == null) ? currentStageTurnWarningPrefab : stageTurnWarningPrefab;

		GameObject obj = GameObject.Instantiate(argPfb);

		GameUtility.ChangeLayersRecursively(obj, "GUI");

		return obj;
	}

	/// <summary>
	/// ゲーム開始アニメーション取得
	/// </summary>
	public GameObject CreateGameStart()
	{
		GameObject argPfb = (stageGameStartAnimPrefab == null) ? currentStageGameStartAnimPrefab : stageGameStartAnimPrefab;
		
		GameObject obj = GameObject.Instantiate(argPfb);

		Animation anim = obj.GetComponent<Animation>();
		// Unlike CreateStageWarning, this expects an Animation component to be present.
		anim.playAutomatically = false;

		AnimationController ctrl = obj.GetComponent<AnimationController>();
		if (ctrl == null) {
			ctrl = obj.AddComponent<AnimationController>();
		}
		ctrl.PlayAutomatically = false;

		ctrl.AttachSePlayer((AudioClip se) =>
		{
			SoundManager.Instance.PlayOneShot(se);
		});

		GameUtility.ChangeLayersRecursively(obj, "Game");

		return obj;
	}

	/// <summary>
	/// クリアアニメーション取得
	/// </summary>
	public GameObject CreateGameClear()
	{
		GameObject argPfb = (stageGameClearAnimPrefab == null) ? currentStageGameClearAnimPrefab : stageGameClearAnimPrefab;

		GameObject obj = GameObject.Instantiate(argPfb);

		Animation anim = obj.GetComponent<Animation>();
		// Set up like the game start animation but without a sound callback.
		anim.playAutomatically = false;

		AnimationController ctrl = obj.GetComponent<AnimationController>();
		if (ctrl == null) {
			ctrl = obj.AddComponent<AnimationController>();
		}
		ctrl.PlayAutomatically = false;

		GameUtility.ChangeLayersRecursively(obj, "Game");

		return obj;
	}

	/// <summary>
	/// クリアの光アニメーション取得
	/// </summary>
	public GameObject CreateGameClearLight()
	{
		GameObject argPfb = (stageGameClearLightAnimPrefab == null) ? currentStageGameClearLightAnimPrefab : stageGameClearLightAnimPrefab;

		GameObject obj = GameObject.Instantiate(argPfb);

		Animation anim = obj.GetComponent<Animation>();
		// The prefab may animate with an Animation component or with a ParticleSystem, and each is
		// set up differently.
		if (anim != null) {
			anim.playAutomatically = false;

			AnimationController ctrl = obj.GetComponent<AnimationController>();
			if (ctrl == null) {
				ctrl = obj.AddComponent<AnimationController>();
			}
			ctrl.PlayAutomatically = false;
		}
		else {
			// ParticleSystemに変更
			var ps = obj.GetComponent<ParticleSystem>();
			if (ps != null) {
				var ctrl = obj.GetComponent<EffectController>();
				// The flags are set only when the controller is added here; an existing controller
				// keeps its own settings.
				if (ctrl == null) {
					ctrl = obj.AddComponent<EffectController>();
					ctrl.autoRemove = true;
					ctrl.playAutomatically = false;
					ctrl.useFactory = false;
				}
			}
		}

		GameUtility.ChangeLayersRecursively(obj, "Game");

		return obj;
	}

	/// <summary>
	/// ユニット切り替わりアニメーション取得
	/// </summary>
	public GameObject CreateUnitChange()
	{
		// Returns null when Build supplied no unit-change prefab.
		if (stageUnitChangePrefab == null) {
			return null;
		}

		GameObject obj = GameObject.Instantiate(stageUnitChangePrefab);

		GameUtility.ChangeLayersRecursively(obj, "GUI");

		return obj;
	}

	/// <summary>
	/// フィールド取得
	/// </summary>
	public GameObject CreateField(int stageId)
	{
		GameObject obj = null;
		if (fieldStack.Count > 0) {
			obj = fieldStack.Pop();
		}
		else {
			obj = GameObject.Instantiate(fieldPrefab);
		}

		if (obj != null) {
			obj.SetActive(true);

			FieldController ctrl = obj.GetComponent<FieldController>();
			// Reused fields are set up again with the stage's sprite collection, which throws for
			// an unknown stage id.
			ctrl.Setup(stageId, stageSprite[stageId]);
		}

		return obj;
	}

	/// <summary>
	/// フィールド破棄
	/// </summary>
	public void DestroyField(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		obj.transform.parent = pool.transform;
		obj.SetActive(false);

		fieldStack.Push(obj);
	}

	/// <summary>
	/// ステージギミックオブジェクト生成
	/// </summary>
	public GameObject GetStageGimmickObject()
	{
		// プレハブ自体が設定されていない
		if (stageGimmickPfb == null) {
			return null;
		}

		// A stage without a gimmick prefab returns null above, before the pool is touched.
		GameObject ret = null;
		if (stageGimmickStack.Count > 0) {
			ret = stageGimmickStack.Pop();
		} else {
			ret = GameObject.Instantiate(stageGimmickPfb);
		}

		if (ret != null) {
			ret.SetActive(true);
		}
		
		return ret;
	}

	/// <summary>
	/// ステージギミックオブジェクト破棄
	/// </summary>
	/// <param name="obj"></param>
	public void DestroyStageGimmickObject(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		obj.transform.parent = pool.transform;
		obj.SetActive(false);

		stageGimmickStack.Push(obj);
	}

	/// <summary>
	/// 泥板取得
	/// </summary>
	public GameObject CreateSlate()
	{
		GameObject obj = null;
		// Slates are pooled in one stack; they are activated on hand-out and not reparented.
		if (slateStack.Count > 0) {
			obj = slateStack.Pop();
		}
		else {
			obj = BuiledSlate();
		}

		if (obj != null) {
			obj.SetActive(true);
		}

		return obj;
	}

	/// <summary>
	/// 泥板プレハブをビルドして返す
	/// </summary>
	private GameObject BuiledSlate()
	{
		GameObject obj = GameObject.Instantiate(slatePrefab);

		return obj;
	}

	/// <summary>
	/// 泥板破棄
	/// </summary>
	public void DestroySlate(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		obj.transform.parent = pool.transform;
		obj.SetActive(false);

		slateStack.Push(obj);
	}

	/// <summary>
	/// ＢＰ溢れエフェクト取得
	/// </summary>
	public GameObject CreateBpFever()
	{
		// Created on every call and not pooled; DestroyObject can remove it.
		var obj = GameObject.Instantiate(bpFeverPrefab);

		return obj;
	}

	/// <summary>
	/// オーバーキルエフェクト取得
	/// </summary>
	public GameObject CreateOverKill()
	{
		var obj = GameObject.Instantiate(overkillPrefab);

		return obj;
	}

	/// <summary>
	/// 効果音読み込みのセット
	/// </summary>
	public void SetSe(int seId, AudioClip se)
	{
		// Setting an id again replaces the clip stored for it.
		seDic[seId] = se;
	}

	/// <summary>
	/// 効果音読み込みの取得
	/// </summary>
	public AudioClip LoadSe(int seId)
	{
		// Null is passed as the fallback value for an id that has not been set.
		return UnityUtility.GetValue(seDic, seId, null);
	}

	public AudioClip GetStaticSe(StaticSE kind)
	{
		int index = (int)kind;

		// A null table or an index outside it returns null instead of throwing.
		if (seAry == null || index >= seAry.Length || index < 0) {
			return null;
		}

		return seAry[index];
	}

	/// <summary>
	/// 指定オブジェクトを破棄
	/// </summary>
	/// <param name="obj"></param>
	public void DestroyObject(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		// Destroys the object outright through Unity's Destroy, for objects that do not come from
		// a pool.
		Destroy(obj);
	}

	public Material GetCommonMaterial(CommonMaterial kind)
	{
		int index = (int)kind;

		// A null table, or an index at or past its length, returns null.
		if (commonMaterials == null || index >= commonMaterials.Length)
			return null;

		return commonMaterials[index];
	}

	public Mesh GetCommonMesh(CommonMesh kind)
	{
		int index = (int)kind;
		
		// Same bounds check as GetCommonMaterial, applied to the mesh table.
		if (commonMeshs == null || index >= commonMeshs.Length)
			return null;

		return commonMeshs[index];
	}
}
