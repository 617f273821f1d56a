/*
 * Plays a timed skill effect on a Unity object: a fog burst, then a light burst with a keyframed
 * wing rig built from sprite bones, then stains on target cells that shake the field. StartEffect
 * resets any earlier run, fetches the skill object from UnitFactory, finds its audio clips and
 * effects, builds the wing bones and hides parts of the attacking unit before queuing the Wait
 * state. Update drives a state machine of Wait, Moya, Wing and End, where each state has an
 * optional init run once on entry and an exec run every frame. PlaySkillHitEffect adds one stain
 * per cell, with a delay that grows with distance. The End state shows the unit parts again and
 * tears everything down through Dispose, after which IsEnd reports true.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class SkillCo013kh : MonoBehaviour
{
	//---------------------------------------------------------
	// 定数宣言
	//---------------------------------------------------------
	private const float FPS = 30.0f;

	//---------------------------------------------------------
	// 変数宣言
	//---------------------------------------------------------

	//// ステート
	private eState m_ePreState = eState.None;
	/// <summary>
	/// m_eNowState is the state whose callbacks run each frame. m_eNxtState is a request that
	/// Update applies only when it differs from the current state, so requesting the current state
	/// again never re-runs its init or resets its timer.
	/// </summary>
	private eState m_eNowState = eState.None;
	private eState m_eNxtState = eState.None;
	/// <summary>
	/// Indexed by eState. Start fills only the Wait, Moya, Wing and End slots, so only those four
	/// may be requested.
	/// </summary>
	private cState[] m_state = new cState[(int)eState.Num];

	private int m_assetId;
	/// <summary>
	/// Lent by UnitFactory for m_assetId, and Dispose hands it back with that same asset id, so the
	/// two must stay paired.
	/// </summary>
	private GameObject m_skillObj;

	/// <summary>
	/// Found by child name under the skill object. While playing they are moved under this object,
	/// and Dispose moves them back under the skill object before it is returned.
	/// </summary>
	private EffectController m_efcFog;
	private EffectController m_efcLight;

	private UnitController m_atkUnit;
	private int m_atkCol;
	private int m_atkRow;

	public GameObject m_spritePfb;
	/// <summary>
	/// Indexed by eBone. StartEffect fills it only when the sprite collection is found, so entries
	/// can stay null, and every loop over it checks for null.
	/// </summary>
	private Bone[] m_wingBone = new Bone[(int)eBone.MAX];

	/// <summary>
	/// Set once the wing state passes frame 50 and kept until Dispose. It is also one of the three
	/// conditions for leaving the wing state.
	/// </summary>
	private bool m_isStartHit = false;

	/// <summary>
	/// Multiplier on the distance-based stain delay computed in PlaySkillHitEffect.
	/// </summary>
	public float m_hitDelayRate = 1.0f;
	private float m_hitDelayTime = 0.0f;

	private bool m_isBootDerivation = false;
	public float m_dervationDelayTime = 1.5f;
	/// <summary>
	/// Extra delay added to every derivation stain. Dispose resets it from m_dervationDelayTime, so
	/// a change to that public value takes effect on the next start.
	/// </summary>
	private float m_dervationDelay = 0.0f;

	/// <summary>
	/// Holds the last stain type chosen by PlaySkillHitEffect. It is kept between calls, so a
	/// direction outside the switch reuses the previous type.
	/// </summary>
	private int m_stainTypeIdx = 0;
	public float m_stainStayTime = 1.2f;
	public float m_stainStayRot = 3.0f;
	/// <summary>
	/// Grows by 0.01 per stain and is subtracted from that stain's z, so no two stains of one run
	/// share a depth.
	/// </summary>
	private float m_statinZoffSet = 0.0f;

	private Vector3 m_atkPos = Vector3.zero;
	private List<Stain> m_stainList = new List<Stain>();

	/// <summary>
	/// Cells, as (col, row), that already received a stain. Normal and derivation stains are
	/// tracked separately, so a cell can get one of each per run.
	/// </summary>
	private List<Vector2> m_efcColRowList = new List<Vector2>();
	private List<Vector2> m_efcDervColRowList = new List<Vector2>();

	private FieldRootController m_fieldRoot;
	/// <summary>
	/// Each stain hit shakes the field for 0.4 s with a random power between the min and max below.
	/// </summary>
	private const float m_shakeTime = 0.40f;
	private const float m_shakePowerMin = 4.0f;
	private const float m_shakePowerMax = 8.0f;

	private const float m_skillZOffSet = 61.0f;

	/// <summary>
	/// Uniform scale of 4 / F_COL, set in StartEffect and not reset by Dispose.
	/// </summary>
	private Vector3 m_scale = Vector3.zero;

	/// <summary>
	/// Matched by clip name from the skill object's AudioSources. Dispose does not clear them, so a
	/// clip found on an earlier start stays set if a later skill object lacks it.
	/// </summary>
	private AudioClip m_seMoya = null;
	private AudioClip m_seWing = null;
	private AudioClip m_seHit = null;

	//---------------------------------------------------------
	// 関数
	//---------------------------------------------------------

	//// ステート切り替え
	private void changeState(eState _state)
	{
		// Deferred: the change is applied at the start of the next Update, not here.
		m_eNxtState = _state;
	}

	// Use this for initialization
	private void Start()
	{
		// Wait has no init. Each state's exec runs every frame while that state is current.
		m_state[(int)eState.Wait] = new cState(null, stateFunc_ExecWait);
		m_state[(int)eState.Moya] = new cState(stateFunc_InitMoya, stateFunc_ExecMoya);
		m_state[(int)eState.Wing] = new cState(stateFunc_InitWing, stateFunc_ExecWing);
		m_state[(int)eState.End] = new cState(stateFunc_InitEnd, stateFunc_ExecEnd);
	}
	
	//// 破棄
	private void Dispose()
	{
		// Each effect is stopped and parked, reset and inactive, under the skill object, so it
		// goes back to the factory with it.
		if (m_efcFog != null)
		{
			m_efcFog.Stop();
			m_efcFog.transform.SetParent(m_skillObj.transform);
			m_efcFog.transform.localPosition = Vector3.zero;
			m_efcFog.transform.localScale = Vector3.one;
			m_efcFog.gameObject.SetActive(false);
			m_efcFog = null;
		}
		if (m_efcLight != null)
		{
			m_efcLight.Stop();
			m_efcLight.transform.SetParent(m_skillObj.transform);
			m_efcLight.transform.localPosition = Vector3.zero;
			m_efcLight.transform.localScale = Vector3.one;
			m_efcLight.gameObject.SetActive(false);
			m_efcLight = null;
		}
		// Bones are destroyed before the stain list is cleared below, because destroyBone walks
		// that list to reach the stain bones.
		destroyBone();
		// m_sprCol is read by the static updateBone, so it is a static field shared by every
		// instance of this class, and clearing it here clears it for all of them.
		m_sprCol = null;
		if (m_skillObj != null)
		{
			UnitFactory.Instance.DestroySkillObject(m_assetId, m_skillObj);
			m_skillObj = null;
		}
		// With all three states at None, Update runs nothing and IsEnd returns true until a new
		// state is requested.
		m_ePreState = eState.None;
		m_eNowState = eState.None;
		m_eNxtState = eState.None;
		m_wingBone.Initialize();
		m_stainList.Clear();
		m_atkUnit = null;
		m_hitDelayTime = 0.0f;
		m_stainTypeIdx = 0;
		m_statinZoffSet = 0.0f;
		m_efcColRowList.Clear();
		m_efcDervColRowList.Clear();
		m_isStartHit = false;
		m_isBootDerivation = false;
		m_dervationDelay = m_dervationDelayTime;
		if (m_fieldRoot != null)
		{
			m_fieldRoot.StopShake();
			m_fieldRoot = null;
		}
	}

	// Update is called once per frame
	private void Update()
	{
		//// ステート更新
		if (m_eNxtState != eState.None && m_eNxtState != m_eNowState)
		{
			// On a transition the new state's timer restarts from zero, and its init runs before
			// its exec in the same frame.
			m_ePreState = m_eNowState;
			m_eNowState = m_eNxtState;

			m_state[(int)m_eNowState].m_animTimer = 0.0f;
			if (m_state[(int)m_eNowState].m_init != null) m_state[(int)m_eNowState].m_init(m_state[(int)m_eNowState]);
		}
		// This is checked after the transition. When an init such as End's calls Dispose and sets
		// the state back to None, that state's exec does not run.
		if (m_eNowState != eState.None)
		{
			// The timer already includes this frame's deltaTime on the first exec, so it never
			// reads exactly zero there.
			m_state[(int)m_eNowState].m_animTimer += Time.deltaTime;
			if (m_state[(int)m_eNowState].m_exec != null) m_state[(int)m_eNowState].m_exec(m_state[(int)m_eNowState]);
		}
	}

	/// <summary>
	/// Public entry to Dispose. StartEffect also calls it first, and so does the End state's init.
	/// </summary>
	public void StopEffect()
	{
		Dispose();
	}

	//// 開始
	public void StartEffect(UnitController _atkUnit, int _assetId, Vector3 _atkPos, FieldRootController _fieldRoot, int _atkCol, int _atkRow, bool _isBootDerivation)
	{
		this.gameObject.SetActive(true);
		// Only z is overwritten. x and y keep whatever position the object already had.
		this.gameObject.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y, m_skillZOffSet);
		// Example: if F_COL were 8, the scale would be 0.5 on each axis. This scale is applied to
		// the skill object and the wing anchor, and it feeds the stain delay.
		this.m_scale = Vector3.one * (4.0f / GamePlayManager.F_COL);
		//// 解放
		StopEffect();
		//// バトルコントローラー
		m_atkUnit = _atkUnit;
		//// アセットＩＤ取得
		m_assetId = _assetId;
		//// フィールド
		m_fieldRoot = _fieldRoot;
		//// 派生フラグ
		m_isBootDerivation = _isBootDerivation;
		//// オブジェクト生成
		if (m_skillObj == null) m_skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(m_assetId);
		// The StopEffect call above returned any previous skill object, so the null check always
		// fetches a fresh one. Its particle materials are then swapped for shared ones.
		SetMaterials(m_skillObj);
		// Parented without keeping its world position, then zeroed and scaled so it sits at this
		// object's origin.
		m_skillObj.transform.SetParent(this.gameObject.transform, false);
		m_skillObj.transform.localPosition = Vector3.zero;
		m_skillObj.transform.localScale = m_scale;
		//// SpriteCollection取得
		m_sprCol = m_skillObj.GetComponentInChildren<tk2dSpriteCollectionData>();
		//// SePlayer取得
		AudioSource[] audios = m_skillObj.GetComponents<AudioSource>();
		// Each AudioSource is matched by exact clip name, and sources without a clip are skipped.
		if (audios != null)
		{
			for (int i = 0; i < audios.Length; i++)
			{
				AudioSource audio = audios[i];
				if (audio == null || audio.clip == null) continue;
				string name = audio.clip.name;
				if (name == "se_madoka_skill_homura2_01") m_seMoya = audio.clip;
				else if (name == "se_madoka_skill_homura2_02") m_seWing = audio.clip;
				else if (name == "se_madoka_skill_homura2_03") m_seHit = audio.clip;
			}
		}
		//// エフェクト取得
		m_efcFog = GetEffectCtrl(m_skillObj, "co013_eff_kh_fog", false);
		// Both lookups return null when the child is missing, and the Moya and Wing inits expect
		// both effects to be present.
		m_efcLight = GetEffectCtrl(m_skillObj, "co013_eff_kh_light", false);

		//// ボーン作成
		if (m_sprCol != null)
		{
			// Each bone gets its own key table, and createBone makes a sprite bone only if that
			// table has a sprite key.
			m_wingBone[(int)eBone.WING_ANCHOR] = createBone("wing_anchor", m_wing_anchor, m_spritePfb);
			m_wingBone[(int)eBone.WING_L_ALL] = createBone("wing_l_all", m_wing_l_all, m_spritePfb);
			m_wingBone[(int)eBone.WING_L01] = createBone("wing_l01", m_wing_l01, m_spritePfb);
			m_wingBone[(int)eBone.WING_L01A] = createBone("wing_l01a", m_wing_l01a, m_spritePfb);
			m_wingBone[(int)eBone.WING_L01B] = createBone("wing_l01b", m_wing_l01b, m_spritePfb);
			m_wingBone[(int)eBone.WING_L01C] = createBone("wing_l01c", m_wing_l01c, m_spritePfb);
			m_wingBone[(int)eBone.WING_R_ALL] = createBone("wing_r_all", m_wing_r_all, m_spritePfb);
			m_wingBone[(int)eBone.WING_R01] = createBone("wing_r01", m_wing_r01, m_spritePfb);
			m_wingBone[(int)eBone.WING_R01A] = createBone("wing_r01a", m_wing_r01a, m_spritePfb);
			m_wingBone[(int)eBone.WING_R01B] = createBone("wing_r01b", m_wing_r01b, m_spritePfb);
			m_wingBone[(int)eBone.WING_R01C] = createBone("wing_r01c", m_wing_r01c, m_spritePfb);
			m_wingBone[(int)eBone.WING_EFF1] = createBone("wing_eff1", m_wing_eff1, m_spritePfb);
			m_wingBone[(int)eBone.WING_EFF2] = createBone("wing_eff2", m_wing_eff2, m_spritePfb);

			// The anchor goes under this object. The left and right groups and both effect bones
			// go under the anchor, and each wing piece goes under its side's group, so the
			// anchor's transform moves and scales the whole rig.
			m_wingBone[(int)eBone.WING_ANCHOR].SetParent(this.gameObject.transform);
			m_wingBone[(int)eBone.WING_L_ALL].SetParent(m_wingBone[(int)eBone.WING_ANCHOR].m_obj.transform);
			m_wingBone[(int)eBone.WING_L01].SetParent(m_wingBone[(int)eBone.WING_L_ALL].m_obj.transform);
			m_wingBone[(int)eBone.WING_L01A].SetParent(m_wingBone[(int)eBone.WING_L_ALL].m_obj.transform);
			m_wingBone[(int)eBone.WING_L01B].SetParent(m_wingBone[(int)eBone.WING_L_ALL].m_obj.transform);
			m_wingBone[(int)eBone.WING_L01C].SetParent(m_wingBone[(int)eBone.WING_L_ALL].m_obj.transform);
			m_wingBone[(int)eBone.WING_R_ALL].SetParent(m_wingBone[(int)eBone.WING_ANCHOR].m_obj.transform);
			m_wingBone[(int)eBone.WING_R01].SetParent(m_wingBone[(int)eBone.WING_R_ALL].m_obj.transform);
			m_wingBone[(int)eBone.WING_R01A].SetParent(m_wingBone[(int)eBone.WING_R_ALL].m_obj.transform);
			m_wingBone[(int)eBone.WING_R01B].SetParent(m_wingBone[(int)eBone.WING_R_ALL].m_obj.transform);
			m_wingBone[(int)eBone.WING_R01C].SetParent(m_wingBone[(int)eBone.WING_R_ALL].m_obj.transform);
			m_wingBone[(int)eBone.WING_EFF1].SetParent(m_wingBone[(int)eBone.WING_ANCHOR].m_obj.transform);
			m_wingBone[(int)eBone.WING_EFF2].SetParent(m_wingBone[(int)eBone.WING_ANCHOR].m_obj.transform);

			// The anchor sits at the attack position. Child z offsets of -1.1, -1.2 and -1.5 stack
			// the pieces at fixed depths, and keys later change only x and y.
			m_wingBone[(int)eBone.WING_ANCHOR].SetLocalPos(_atkPos);
			m_wingBone[(int)eBone.WING_L_ALL].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 0.0f));
			m_wingBone[(int)eBone.WING_L01].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 1.1f));
			m_wingBone[(int)eBone.WING_L01A].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 1.2f));
			m_wingBone[(int)eBone.WING_L01B].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 1.2f));
			m_wingBone[(int)eBone.WING_L01C].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 1.2f));
			m_wingBone[(int)eBone.WING_R_ALL].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 0.0f));
			m_wingBone[(int)eBone.WING_R01].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 1.1f));
			m_wingBone[(int)eBone.WING_R01A].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 1.2f));
			m_wingBone[(int)eBone.WING_R01B].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 1.2f));
			m_wingBone[(int)eBone.WING_R01C].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 1.2f));
			m_wingBone[(int)eBone.WING_EFF1].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 1.5f));
			m_wingBone[(int)eBone.WING_EFF2].SetLocalPos(new Vector3(0.0f, 0.0f, 0.0f - 1.5f));
			m_wingBone[(int)eBone.WING_ANCHOR].SetScale(this.m_scale);
		}
		// The fog and light inits place their effects at this x and y.
		m_atkPos = _atkPos;
		m_atkCol = _atkCol;
		m_atkRow = _atkRow;
		//// ユニットパーツ非表示
		HideUnitParts(m_atkUnit);
		//// 最初のステート
		changeState(eState.Wait);
	}

	//// 終了判定
	public bool IsEnd()
	{
		// True both before the first StartEffect and after the End state has run Dispose.
		if (m_eNowState == eState.None)
		{
			return true;
		}
		return false;
	}

	public bool IsStartHit()
	{
		return m_isStartHit;
	}

	//// 全ボーンのアニメーションが完了したか
	private bool isAnimEndWing()
	{
		// Null slots count as finished, so a rig built without a sprite collection ends at once.
		for (int i = 0; i < m_wingBone.Length; i++)
		{
			if (m_wingBone[i] != null && !m_wingBone[i].IsEnd()) return false;
		}
		return true;
	}

	//// 全染みのアニメーションが完了したか
	private bool isAnimEndStain()
	{
		// Finished only when every bone of every stain reports its end. An empty stain list counts
		// as finished.
		for (int i = 0; i < m_stainList.Count; i++)
		{
			if (m_stainList[i].m_bone != null)
			{
				for (int j = 0; j < m_stainList[i].m_bone.Length; j++)
				{
					if (m_stainList[i].m_bone[j] != null && !m_stainList[i].m_bone[j].IsEnd()) return false;
				}
			}
		}
		return true;
	}

	//// ボーンオブジェクトの破棄
	private void destroyBone()
	{
		// Only the bone GameObjects are destroyed here; the caller clears the array and the list.
		for (int i = 0; i < m_wingBone.Length; i++)
		{
			if (m_wingBone[i] != null && m_wingBone[i].m_obj != null) Destroy(m_wingBone[i].m_obj);
		}
		for (int i = 0; i < m_stainList.Count; i++)
		{
			if (m_stainList[i].m_bone != null)
			{
				for (int j = 0; j < m_stainList[i].m_bone.Length; j++)
				{
					if (m_stainList[i].m_bone[j] != null && m_stainList[i].m_bone[j].m_obj != null) Destroy(m_stainList[i].m_bone[j].m_obj);
				}
			}
		}
	}

	//// ボーンのアニメーションの更新
	public static void updateBone(Bone[] _bone, float _aniTimer)
	{
		// Applies one interpolated key per bone at time _aniTimer. Each channel present in the key
		// overrides that part of the transform or sprite color, and absent channels keep their
		// current value.
		for (int bi = 0; bi < _bone.Length; bi++)
		{
			if (_bone[bi] == null || _bone[bi].m_key == null) continue;
			//// アニメーション完了
			if (bi == (int)eBone.WING_ANCHOR)
			{
				// Whatever bone sits at the WING_ANCHOR index is never keyed and counts as
				// finished at once, so the anchor keeps the position and scale StartEffect gave
				// it.
				_bone[bi].m_end = true;
				continue;
			}
			//// キー取得
			cKey key = getKey(_bone[bi].m_key, _aniTimer);
			if (key == null) continue;
			//// base
			Vector3 pos = new Vector3(_bone[bi].m_obj.transform.localPosition.x, _bone[bi].m_obj.transform.localPosition.y, _bone[bi].m_obj.transform.localPosition.z);
			Vector3 scl = new Vector3(_bone[bi].m_obj.transform.localScale.x, _bone[bi].m_obj.transform.localScale.y, _bone[bi].m_obj.transform.localScale.z);

            //// base
            Color color = new Color();
            // The sprite's current color is the base, so unkeyed color channels keep their value.
            // For a bone without a sprite the color is discarded below.
            if (_bone[bi].m_spr != null)
            {
                color.SetRGB(_bone[bi].m_spr.color.r, _bone[bi].m_spr.color.g, _bone[bi].m_spr.color.b);
                color.SetA(_bone[bi].m_spr.color.a);
            }

            //// 種類
            if (key.m_val[(int)eValType.SPR] != null && _bone[bi].m_spr != null)
			{
				//// 見た目変更
				_bone[bi].m_spr.SetSprite(m_sprCol, key.m_val[(int)eValType.SPR].sVal);
				//// 非アクティブだったら有効化
				_bone[bi].m_obj.SetActive(true);
			}
			//// 位置
			if (key.m_val[(int)eValType.POSX] != null)
			{
				// Position keys are absolute local x and y values, not offsets.
				pos.x = key.m_val[(int)eValType.POSX].fVal;
			}
			if (key.m_val[(int)eValType.POSY] != null)
			{
				pos.y = key.m_val[(int)eValType.POSY].fVal;
			}
			_bone[bi].m_obj.transform.localPosition = pos;
			//// 回転
			if (key.m_val[(int)eValType.ROTZ] != null)
			{
				//// 親から再計算
				float parentRotationZ = _bone[bi].m_obj.transform.parent.rotation.eulerAngles.z;
				// Rotation is set in world space as the parent's world z plus the key value, so
				// the key acts relative to the parent. Example: a parent at 90 with a key of 15
				// gives 105.
				_bone[bi].m_obj.transform.rotation = Quaternion.Euler(0.0f, 0.0f, parentRotationZ + key.m_val[(int)eValType.ROTZ].fVal);
			}
			//// スケール
			if (key.m_val[(int)eValType.SCLX] != null)
			{
				scl.x = key.m_val[(int)eValType.SCLX].fVal;
			}
			if (key.m_val[(int)eValType.SCLY] != null)
			{
				scl.y = key.m_val[(int)eValType.SCLY].fVal;
			}
			if (key.m_val[(int)eValType.SCLZ] != null)
			{
				scl.z = key.m_val[(int)eValType.SCLZ].fVal;
			}
			_bone[bi].m_obj.transform.localScale = scl;
			//// pivot
			if (key.m_val[(int)eValType.PVTX] != null)
			{
				/* なし？ */
			}
			if (key.m_val[(int)eValType.PVTY] != null)
			{
				/* なし？ */
			}
			//// 透明
			if (key.m_val[(int)eValType.COLR] != null)
			{
				// Color keys are on a 0 to 255 scale. Example: a COLA key of 127.5 gives an alpha
				// of 0.5.
				color.r = key.m_val[(int)eValType.COLR].fVal / 255.0f;
			}
			if (key.m_val[(int)eValType.COLG] != null)
			{
				color.g = key.m_val[(int)eValType.COLG].fVal / 255.0f;
			}
			if (key.m_val[(int)eValType.COLB] != null)
			{
				color.b = key.m_val[(int)eValType.COLB].fVal / 255.0f;
			}
			if (key.m_val[(int)eValType.COLA] != null)
			{
				color.a = key.m_val[(int)eValType.COLA].fVal / 255.0f;
			}
			//// プライオリティ
			if (key.m_val[(int)eValType.PRIORITY] != null)
			{
				/* なし？ */
			}
			//// スプライトの色変更
			if (_bone[bi].m_spr != null) _bone[bi].m_spr.color = new Color(color.r, color.g, color.b, color.a);

			//// 終了処理
			if (_bone[bi].m_key.Length == 1)
			{//// キーが１つしかなかったら強制終了
				// A single key is applied once, and the bone ends immediately.
				_bone[bi].m_end = true;
			}
			else
			{//// そうでなかったら、指定キーであるか判断して終了させるか決める
				// Before the last key, FRM interpolates to the current frame. It equals the last
				// key's frame only once time reaches it. Example: with keys at 0, 10 and 20, the
				// bone ends at 20 / 30 ≈ 0.67 s.
				int endKeyIdx = _bone[bi].m_key.Length - 1;
				if (key.m_val[(int)eValType.FRM].fVal == _bone[bi].m_key[endKeyIdx].m_val[(int)eValType.FRM].fVal)
				{
					_bone[bi].m_end = true;
				}
			}
		}
	}

	//-----------------------------------------------
	// ステート処理
	//-----------------------------------------------
	//// 待ち
	private void stateFunc_ExecWait(cState _st)
	{
		// Waits one second of state time before the fog starts.
		if (_st.m_animTimer < 1.0f) 
		{
			return;
		}
		//// 変更
		changeState(eState.Moya);
	}
	//// 初期化
	private void stateFunc_InitMoya(cState _st)
	{
		// The fog is moved under this object at the attack x and y, with a fixed z of -170.
		m_efcFog.transform.SetParent(this.gameObject.transform);
		m_efcFog.transform.localPosition = new Vector3(m_atkPos.x, m_atkPos.y, - 170.0f);
		m_efcFog.Play();
		//// SE
		if (m_seMoya != null) SoundManager.Instance.PlayOneShot(m_seMoya);
	}
	//// 実行
	private void stateFunc_ExecMoya(cState _st)
	{
		//// スペシャル演出開始
		if (_st.m_animTimer < 0.7f) 
		{
			// Holds the fog state for 0.7 s before the wing state starts.
			return;
		}
		//// 変更
		changeState(eState.Wing);
	}
	//// 初期化
	private void stateFunc_InitWing(cState _st)
	{
		m_efcLight.transform.SetParent(this.gameObject.transform);
		m_efcLight.transform.localPosition = new Vector3(m_atkPos.x, m_atkPos.y, - 170.0f);
		m_efcLight.Play();
		//// SE
		if (m_seWing != null) SoundManager.Instance.PlayOneShot(m_seWing);
	}
	//// 実行
	private void stateFunc_ExecWing(cState _st)
	{
		// The rig uses this state's own timer, so key frame 0 lines up with entering Wing.
		updateBone(m_wingBone, _st.m_animTimer);
		if (_st.Frame > 50.0f)
		{
			m_isStartHit = true;
		}

		// Stains added by PlaySkillHitEffect advance only while this state is current.
		for (int i = 0; i < m_stainList.Count; i++)
		{
			m_stainList[i].Update();
		}
		//// 完了
		if (m_isStartHit && isAnimEndWing() && isAnimEndStain())
		{
			// Leaving needs the hit flag set and every bone and stain finished, so late stains
			// keep the state running.
			changeState(eState.End);
		}
	}
	//// 終了
	private void stateFunc_InitEnd(cState _st)
	{
		// Parts are shown again before StopEffect clears m_atkUnit.
		ShowUnitParts(m_atkUnit);
		StopEffect();
	}
	private void stateFunc_ExecEnd(cState _st)
	{
	}

	//// フレームから該当するキーを取得
	private static cKey getKey(cKey[] _key, float _time)
	{
		// A single key applies at every time.
		if (_key.Length == 1)
		{
			return _key[0];
		}
		//// 対象フレームを取得
		float frm = _time * FPS;
		// Finds the key whose frame is at or below the current frame and whose next key is above
		// it, or the last key once its frame is passed. Example: keys at 0, 10 and 20 at 0.5 s
		// give frame 15 and index 1.
		int idx = -1;
		for (int i = 0; i < _key.Length; i++)
		{
			float time = _key[i].m_val[(int)eValType.FRM].fVal;
			if (i == _key.Length - 1 && frm >= time)
			{
				idx = i;
				break;
			}
			else if (frm >= time && frm < _key[i + 1].m_val[(int)eValType.FRM].fVal)
			{
				idx = i;
				break;
			}
		}
		//// 0秒になってしまったら対応できなかった
		if (idx == -1)
		{
			// Before the first key's frame no interval matches, and the first key is returned as
			// it is, without interpolation.
			return _key[0];
		}
		//// 該当キーの情報を返す
		cKey ret = new cKey();
		for (int i = 0; i < (int)eValType.MAX; i++)
		{
			// Every channel, FRM included, is interpolated on its own.
			ret.m_val[i] = getVal(_key, idx, (eValType)i, frm);
		}
		return ret;
	}

	//// フレームから該当するキー値を取得
	private static cVal getVal(cKey[] _key, int _baseIdx, eValType _type, float _frame)
	{
		// For one channel, searches back from the base key for the nearest key that has it and
		// forward for the next one, so channels can be keyed sparsely. Example: POSX is 0 on key 0
		// at frame 0, missing on key 1, and 100 on key 2 at frame 20. At frame 15 with base index
		// 1 this gives 0 + 100 × 15 / 20 = 75.
		cVal aval = null;
		cVal bval = null;
		float af = 0.0f;
		float bf = 0.0f;
		//// 最初のキー値を取得
		for (int i = _baseIdx; i >= 0; i--)
		{
			if (_key[i].m_val[(int)_type] != null)
			{
				aval = _key[i].m_val[(int)_type];
				af = _key[i].m_val[(int)eValType.FRM].fVal;
				break;
			}
		}
		//// 最初以降のキー値を取得
		for (int i = _baseIdx + 1; i < _key.Length; i++)
		{
			if (_key[i].m_val[(int)_type] != null)
			{
				bval = _key[i].m_val[(int)_type];
				bf = _key[i].m_val[(int)eValType.FRM].fVal;
				break;
			}
		}
		//// 補間なし
		if (bval == null)
		{
			// Past the last key carrying this channel, its last value is held.
			return aval;
		}
		//// 種類は補間できない
		if (_type == eValType.SPR)
		{
			// Sprite names switch at the earlier key instead of blending.
			return aval;
		}
		//// 補間割合取得
		float rate = (_frame - af) / (bf - af);
		//// 値補間
		float val = Mathf.Lerp(aval.fVal, bval.fVal, rate);
		//// 該当フレームで補間された値を返す
		return new cVal(val);
	}

	/// <summary>
	/// Each present channel gets a new cVal, so edits to the returned table leave the source keys
	/// untouched.
	/// </summary>
	private static cKey[] getCopyKeyTbl(cKey[] _key)
	{
		cKey[] ret = new cKey[_key.Length];
		for (int i = 0; i < _key.Length; i++)
		{
			ret[i] = new cKey();
			//// 初期化
			for (int j = 0; j < (int)eValType.MAX; j++) ret[i].m_val[j] = null;
			//// 値コピー
			if (_key[i].m_val[(int)eValType.FRM] != null) ret[i].m_val[(int)eValType.FRM] = new cVal(_key[i].m_val[(int)eValType.FRM].fVal);
			if (_key[i].m_val[(int)eValType.SPR] != null) ret[i].m_val[(int)eValType.SPR] = new cVal(_key[i].m_val[(int)eValType.SPR].sVal);
			if (_key[i].m_val[(int)eValType.POSX] != null) ret[i].m_val[(int)eValType.POSX] = new cVal(_key[i].m_val[(int)eValType.POSX].fVal);
			if (_key[i].m_val[(int)eValType.POSY] != null) ret[i].m_val[(int)eValType.POSY] = new cVal(_key[i].m_val[(int)eValType.POSY].fVal);
			if (_key[i].m_val[(int)eValType.ROTZ] != null) ret[i].m_val[(int)eValType.ROTZ] = new cVal(_key[i].m_val[(int)eValType.ROTZ].fVal);
			if (_key[i].m_val[(int)eValType.SCLX] != null) ret[i].m_val[(int)eValType.SCLX] = new cVal(_key[i].m_val[(int)eValType.SCLX].fVal);
			if (_key[i].m_val[(int)eValType.SCLY] != null) ret[i].m_val[(int)eValType.SCLY] = new cVal(_key[i].m_val[(int)eValType.SCLY].fVal);
			if (_key[i].m_val[(int)eValType.SCLZ] != null) ret[i].m_val[(int)eValType.SCLZ] = new cVal(_key[i].m_val[(int)eValType.SCLZ].fVal);
			if (_key[i].m_val[(int)eValType.PVTX] != null) ret[i].m_val[(int)eValType.PVTX] = new cVal(_key[i].m_val[(int)eValType.PVTX].fVal);
			if (_key[i].m_val[(int)eValType.PVTY] != null) ret[i].m_val[(int)eValType.PVTY] = new cVal(_key[i].m_val[(int)eValType.PVTY].fVal);
			if (_key[i].m_val[(int)eValType.COLR] != null) ret[i].m_val[(int)eValType.COLR] = new cVal(_key[i].m_val[(int)eValType.COLR].fVal);
			if (_key[i].m_val[(int)eValType.COLG] != null) ret[i].m_val[(int)eValType.COLG] = new cVal(_key[i].m_val[(int)eValType.COLG].fVal);
			if (_key[i].m_val[(int)eValType.COLB] != null) ret[i].m_val[(int)eValType.COLB] = new cVal(_key[i].m_val[(int)eValType.COLB].fVal);
			if (_key[i].m_val[(int)eValType.COLA] != null) ret[i].m_val[(int)eValType.COLA] = new cVal(_key[i].m_val[(int)eValType.COLA].fVal);
			if (_key[i].m_val[(int)eValType.PRIORITY] != null) ret[i].m_val[(int)eValType.PRIORITY] = new cVal(_key[i].m_val[(int)eValType.PRIORITY].fVal);
		}
		return ret;
	}

	//// ボーン作成
	public static Bone createBone(string boneName, cKey[] _key, GameObject _spritePfb)
	{
		tk2dSprite spr = null;
		GameObject boneObj = null;
		//// スプライトあるか判定
		bool hasSpriteFlag = false;
		// A bone becomes a sprite bone if any of its keys names a sprite.
		for (int i = 0; i < _key.Length; i++)
		{
			if (_key[i].m_val[(int)eValType.SPR] != null)
			{
				hasSpriteFlag = true;
				break;
			}
		}
		if (hasSpriteFlag)
		{
			boneObj = Instantiate(_spritePfb);
			if (boneObj != null)
			{
				spr = boneObj.GetComponent<tk2dSprite>();
				boneObj.name = boneName;
				// Sprite bones start hidden, and updateBone activates them when their first sprite
				// key is applied.
				boneObj.SetActive(false);
			}
		}
		else
		{
			// A bone without a sprite is an empty object that only carries a transform for its
			// children.
			boneObj = new GameObject(boneName);
			boneObj.SetActive(true);
		}
		//// Layer変更
		GameUtility.ChangeLayersRecursively(boneObj, "Game");
		return new Bone(boneObj, _key, spr);
	}

	private EffectController GetEffectCtrl(GameObject obj, string name, bool autoRemove)
	{
		// Transform.Find with a plain name looks only at direct children.
		var efcTrans = obj.transform.Find(name);
		if (efcTrans == null)
		{
			return null;
		}
		var efcObj = efcTrans.gameObject;
		EffectController efc = efcObj.GetComponent<EffectController>();
		if (efc == null)
		{
			// An added controller is set not to play on its own, so the Moya and Wing inits must
			// call Play.
			efc = efcObj.AddComponent<EffectController>();
			efc.autoRemove = autoRemove;
			efc.playAutomatically = false;
			efc.useFactory = false;
		}

		return efc;
	}

	//-----------------------------------------------
	// スキルへの干渉
	//-----------------------------------------------
	public float PlaySkillHitEffect(Vector3 _pos,
	                                int _col, int _row,
	                                GameUtility.MoveDir _dir,
	                                int _layer,
	                                bool _isDervation = false)
	{
		//// 引数のコルとナンバーが同じ場合は生成しない
		var colRow = new Vector2(_col, _row);
		// 1フィールド横端から横端までの距離
		var stepDist = Mathf.Abs(Vector3.Distance(m_fieldRoot.FiledDefaultPos[0, 0],
		                                    m_fieldRoot.FiledDefaultPos[1, 0]));
		// 1フィールド縦端から縦端までの距離
		var diagStepDist = Mathf.Abs(Vector3.Distance(m_fieldRoot.FiledDefaultPos[0, 0],
		                                    m_fieldRoot.FiledDefaultPos[1, 1]));
		// 最奥から最手前までの距離
		var farDist = Mathf.Abs(Vector3.Distance(m_fieldRoot.FiledDefaultPos[0, 0],
		                                    m_fieldRoot.FiledDefaultPos[GamePlayManager.F_COL-1,
		                                                                GamePlayManager.F_ROW-1]));
		// 攻撃の方向
        //// 染み種類の設定
		float dirRot = 0.0f;
		// The field's default cell positions give three distances: one cell over, one cell
		// diagonally, and corner to far corner. fieldPram takes the straight or diagonal step
		// according to the direction.
		float fieldPram = 0.0f;
        // Straight directions use stain type layer - 1, and diagonal ones add 4, so a diagonal hit
        // on layer 2 gives type 5. A direction not listed leaves rotation and fieldPram at 0, so
        // its delay is 0 and the previous stain type is reused.
        switch (_dir)
        {
            case GameUtility.MoveDir.TL:
                dirRot = 270.0f;
                m_stainTypeIdx = _layer - 1 + 4;
                fieldPram = diagStepDist;
                break;
            case GameUtility.MoveDir.T:
                dirRot = 180.0f;
                m_stainTypeIdx = _layer - 1;
                fieldPram = stepDist;
                break;
            case GameUtility.MoveDir.TR:
                dirRot = 180.0f;
                m_stainTypeIdx = _layer - 1 + 4;
                fieldPram = diagStepDist;
                break;
            case GameUtility.MoveDir.L:
                dirRot = 270.0f;
                m_stainTypeIdx = _layer - 1;
                fieldPram = stepDist;
                break;
            case GameUtility.MoveDir.R:
                dirRot = 90.0f;
                m_stainTypeIdx = _layer - 1;
                fieldPram = stepDist;
                break;
            case GameUtility.MoveDir.BL:
                dirRot = 0.0f;
                m_stainTypeIdx = _layer - 1 + 4;
                fieldPram = diagStepDist;
                break;
            case GameUtility.MoveDir.B:
                dirRot = 0.0f;
                m_stainTypeIdx = _layer - 1;
                fieldPram = stepDist;
                break;
            case GameUtility.MoveDir.BR:
                dirRot = 90.0f;
                m_stainTypeIdx = _layer - 1 + 4;
                fieldPram = diagStepDist;
                break;
        }

        // 遅延生成用
        var delayTime = 0.0f;
		// The delay grows with the layer and with the step distance over the full field diagonal.
		// With stepDist of 1, layer 2, farDist of 10, a rate of 1 and a scale of 0.5, it is 2 / 10 × 0.5 = 0.1
		// seconds.
		var hitRate = (fieldPram * _layer) / farDist;
        delayTime = hitRate * m_hitDelayRate * m_scale.x;
		if (_isDervation)
		{
			// Derivation stains wait the extra m_dervationDelay on top of the distance delay, 1.5
			// s unless m_dervationDelayTime is changed.
			delayTime = m_dervationDelay + delayTime;
		}

		if (_isDervation)
		{
			// The delay is computed before this check, so a repeated cell returns the delay it
			// would have had but adds no stain.
			if (m_efcDervColRowList.Contains(colRow))
			{
				return delayTime;
			}
			else {
				m_efcDervColRowList.Add(colRow);
			}
		}
		else {
			if (m_efcColRowList.Contains(colRow))
			{
				return delayTime;
			}
			else {
				m_efcColRowList.Add(colRow);
			}
		}
		
        // Each stain gets the hit callback, both derivation flags and the timing values. It is
        // placed 1 unit above the hit position in z, less the running offset.
        m_stainList.Add(new Stain((Stain.eType)m_stainTypeIdx,
                                   this.gameObject.transform,
                                   new Vector3(_pos.x, _pos.y, _pos.z + 1.0f - m_statinZoffSet),
                                   dirRot,
                                   m_scale,
                                   m_spritePfb,
                                   stainHitFunc,
								   _isDervation,
								   m_isBootDerivation,
								   m_stainStayTime,
								   m_stainStayRot,
			                       delayTime)
                       );
		// Example: the first stain sits at z + 1.0, the second at z + 0.99 and the third at z +
		// 0.98.
		m_statinZoffSet += 0.01f;

		return delayTime;
    }

    void stainHitFunc()
    {
        // Passed to each stain as its hit callback. It shakes the field and plays the hit clip if
        // one was found.
        PlayFieldShake(m_shakeTime);
		if (m_seHit != null) SoundManager.Instance.PlayOneShot(m_seHit);
    }

    //-----------------------------------------------
    // フィールドを揺らす
    //-----------------------------------------------
    private void PlayFieldShake(float shakeTime)
    {
        // After Dispose clears m_fieldRoot, no shake is started.
        if (m_fieldRoot != null)
        {
            // Each hit draws its own power between 4 and 8.
            float range = Random.Range(m_shakePowerMin, m_shakePowerMax);
            m_fieldRoot.StartShake(shakeTime, range);
        }
    }

    //-----------------------------------------------
    // 非表示にするパーツを表示
    //-----------------------------------------------
    private void ShowUnitParts(UnitController _unit)
    {
        // Reverses HideUnitParts, including the parent of the unit's bottom effect root.
        _unit.ShowParts();
        _unit.GetBottomEffectRoot().transform.parent.gameObject.SetActive(true);
    }

    //-----------------------------------------------
    // 演出に合わせて非表示するパーツを非表示
    //-----------------------------------------------
    private void HideUnitParts(UnitController _unit)
    {
        // StartEffect calls this, and the parts stay hidden until the End state's init shows them
        // again.
        _unit.HideParts();
        _unit.GetBottomEffectRoot().transform.parent.gameObject.SetActive(false);
    }

    private void OnGUI()
    {
    }

    protected void SetMaterials(GameObject skillObj)
	{
		// Includes inactive particle systems, so materials are set even on effects not yet active.
		var pSs = skillObj.GetComponentsInChildren<ParticleSystem>(true);
		foreach (var item in pSs)
		{
			// Matched by exact object name, and unmatched systems keep their material. The fog03
			// case uses one material for both its particles and its trails.
			switch (item.name)
			{
				case "co013_eff_kh_fog01":
					var renderer1 = item.GetComponent<ParticleSystemRenderer>();
					renderer1.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffDarkSkillMt02);
					break;
				case "co013_eff_kh_fog02":
					var renderer2 = item.GetComponent<ParticleSystemRenderer>();
					renderer2.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffBossAura01);
					break;
				case "co013_eff_kh_fog03":
					var renderer3 = item.GetComponent<ParticleSystemRenderer>();
					renderer3.trailMaterial = renderer3.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffNmlBase01);
					break;
				case "co013_eff_kh_light":
					var renderer4 = item.GetComponent<ParticleSystemRenderer>();
					renderer4.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffLightIm01);
					break;
				default:
					break;
			}
		}
	}
}
