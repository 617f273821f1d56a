/*
 * Draws aim markers that glide from the unit to each target and leave bullet marks there, for a
 * two-shot attack. The required call order is SetupEffect, then AddTarget once per hit, then
 * StartEffect. SetupEffect loads the skill object and clears the target list. Each AddTarget
 * queues an AimMoveInfo and returns the time that marker arrives. StartEffect creates two aim
 * sprites plus one bullet-mark sprite per queued target, then starts the clock that Update uses to
 * advance every entry. Even-indexed targets use aim sprite 0 and odd ones use sprite 1. StopEffect
 * destroys the sprites, returns the skill object and stops any screen shake.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Co012 (2回攻撃) ターゲットメイカー.
/// </summary>
public class SkillCo012r : MonoBehaviour
{
	//=Const=
	private static readonly Color AIM_COLOR = new Color(1f, 0x24 / (float)0xff, 0x00);
	private const float basePosZ = -62f;
	/// <summary>
	/// This gives one aim sprite per shot slot of a pair; AimMoveInfo.spriteIndex is always 0 or 1.
	/// </summary>
	private const int aimNum = 2;
	private const float aimMoveTime = 0.5f;
	private const float shotInterval = 0.1f;
	/// <summary>
	/// A marker's move has three parts. The first 60% of moveTime covers 80% of the distance while
	/// the marker fades in. The time up to 90% covers the remaining 20%. The last 10% holds the
	/// marker on the target in white.
	/// </summary>
	private const float aimMoveSpeedUpDistRatio = 0.8f;
	private const float aimMoveSpeedUpTimeRatio = 0.6f;
	private const float aimMoveLockOnTimeRatio = 0.9f;
	private const float bulletMarkInitScale = 2f;
	private const float bulletMarkSmallScale = 0.95f;
	private const float bulletMarkScaleDownTime = 0.1f;
	private const float bulletMarkScaleUpTime = 0.15f;
	private const float bulletMarkTime = 0.5f;
	private const float bulletMarkPosOffset = 30f;
	private const float skill2DelayTime = 0.5f;
	private const float skill2SetTrapDelayTime = 0.5f;
	private const float shakePowerMin = 4f;
	private const float shakePowerMax = 8f;
	
	//=購入=
	[SerializeField]
	private GameObject commonPrefab;
	
	//=private=
	private int assetId;
	private tk2dSpriteCollectionData spriteCollectionData;
	private GameObject skillObj;
	private tk2dSprite[] aimSprites;
	private tk2dSprite[] bulletMarkSprites;
	private List<AimMoveInfo> aimMoveInfos;
	private UnitController unit;
	private AudioClip effectSe1;
	private AudioClip effectSe2;
	private float effectTime;
	private FieldRootController fieldRoot;

	//処理やめるフラグ.
	private bool isEffectEnd = true;

	//=プロパティ=
	public float Skill2DelayTime { get { return skill2DelayTime; } }
	/// <summary>
	/// The caller reads these delays to time the follow-up actions.
	/// </summary>
	public float Skill2SetTrapDelayTime { get { return skill2SetTrapDelayTime; } }

	#region MonoBehaviour methods.
	void Update()
	{
		UpdateEffect();
	}
	#endregion MonoBehaviour methods.
	
	#region private methods.
	private void UpdateEffect()
	{
		if (this.isEffectEnd) {
			return;
		}

		effectTime += Time.deltaTime;

		// This local shadows the field. It stays true only when every entry has already finished,
		// which then stops later updates.
		bool isEffectEnd = true;
		for (int i = 0, max = aimMoveInfos.Count; i < max; i++) {
			if (aimMoveInfos[i].isEnd) {
				continue;
			}
			isEffectEnd = false;

			AimMoveInfo info = aimMoveInfos[i];
			if (effectTime >= info.moveTimeStart) {
				if (effectTime < info.moveTimeEnd) {
					tk2dSprite sprite = GetSprite(aimSprites, info.spriteIndex);
					if (sprite != null) {
						// Example with moveTime 0.5: at 0.15 s in, ratio is 0.3 and ratio2 is 0.5.
						// Alpha is then 0.5 and the marker sits 40% of the way along.
						float ratio = (effectTime - info.moveTimeStart) / info.moveTime;
						if (ratio < aimMoveSpeedUpTimeRatio) {
							float ratio2 = ratio / aimMoveSpeedUpTimeRatio;	// 0.0f - 1.0f.
							sprite.color = new Color(AIM_COLOR.r, AIM_COLOR.g, AIM_COLOR.b, ratio2);
							// 加速中
							ratio2 *= aimMoveSpeedUpDistRatio;	// 0.0f - 0.8f.
							Vector3 pos = Vector3.Lerp(info.posStart, info.posEnd, ratio2);
							sprite.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, basePosZ - 1f);
						} else if (ratio < aimMoveLockOnTimeRatio) {
							// 加速後
							float ratio2 = (ratio - aimMoveSpeedUpTimeRatio) / (aimMoveLockOnTimeRatio - aimMoveSpeedUpTimeRatio);	// 0.0f - 1.0f.
							ratio2 = ratio2 * (1.0f - aimMoveSpeedUpDistRatio) + aimMoveSpeedUpDistRatio;	// 当たり前だけどratio == aimMoveSpeedUpTimeRatioの時に0.8で1.0に向かっていく
							Vector3 pos = Vector3.Lerp(info.posStart, info.posEnd, ratio2);
							ratio2 = Mathf.Lerp(aimMoveSpeedUpDistRatio, 1.0f, ratio2);
							sprite.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, basePosZ - 1f);
							sprite.color = new Color(AIM_COLOR.r, AIM_COLOR.g, AIM_COLOR.b, 1f);
						} else {
							// ロックオン
							sprite.gameObject.transform.localPosition = new Vector3(info.posEnd.x, info.posEnd.y, basePosZ - 1f);
							sprite.color = Color.white;
						}
					}
				} else if (effectTime < info.bulletMarkTimeEnd) {
					// Bullet marks are indexed by entry i rather than by spriteIndex, so each
					// target keeps its own mark.
					tk2dSprite sprite = GetSprite(bulletMarkSprites, i);
					if (sprite != null) {
						if (!info.isSePlayed) {
							// This runs only on the first frame of the mark phase, because
							// isSePlayed is set to true later in that same frame.
							sprite.gameObject.transform.localPosition = new Vector3(info.posEnd.x, info.posEnd.y, basePosZ - i * 0.1f);
						}
						if (effectTime < info.moveTimeEnd + bulletMarkScaleDownTime) {
							// Over 0.1 s the mark shrinks from 2 to 0.95 with a sine ease-out as
							// its alpha rises. At 0.05 s after arrival, sin(pi/4) ≈ 0.707 gives a
							// scale of about 1.26.
							float ratio = Mathf.Sin((effectTime - info.moveTimeEnd) / bulletMarkScaleDownTime * Mathf.PI * 0.5f);
							float sprScale = Mathf.Lerp(bulletMarkInitScale, bulletMarkSmallScale, ratio);
							sprite.gameObject.transform.localScale = new Vector3(sprScale, sprScale, 1f);
							sprite.color = new Color(1f, 1f, 1f, ratio);
						} else if (effectTime < info.moveTimeEnd + bulletMarkScaleUpTime) {
							// サイズアップ.
							float ratio = Mathf.Sin((effectTime - info.moveTimeEnd - bulletMarkScaleDownTime) / (bulletMarkScaleUpTime - bulletMarkScaleDownTime) * Mathf.PI * 0.5f);
							float sprScale = Mathf.Lerp(bulletMarkSmallScale, 1.0f, ratio);
							sprite.gameObject.transform.localScale = new Vector3(sprScale, sprScale, 1f);
							sprite.color = Color.white;
						} else {
							sprite.gameObject.transform.localScale = Vector3.one;
							sprite.color = Color.white;
						}
					}

					if (!info.isSePlayed) {
						info.isSePlayed = true;
						SoundManager.Instance.PlayOneShot(effectSe1);

						// 画面シェイク
						PlayFieldShake(0.1f);

						// 敵クリック時にはアイコンを透明（１フレームで消えるためActiveをfalseにしない方式で）.
						tk2dSprite aimSprite = GetSprite(aimSprites, info.spriteIndex);
						if (aimSprite != null) {
							aimSprite.gameObject.transform.localPosition = new Vector3(info.posEnd.x, info.posEnd.y, basePosZ - 1f);
							aimSprite.color = new Color(AIM_COLOR.r, AIM_COLOR.g, AIM_COLOR.b, 0f);
						}
					}
				} else {
					tk2dSprite aimSprite = GetSprite(aimSprites, info.spriteIndex);
					if (aimSprite != null) {
						aimSprite.gameObject.transform.localPosition = new Vector3(info.posEnd.x, info.posEnd.y, basePosZ - 1f);
						aimSprite.color = new Color(AIM_COLOR.r, AIM_COLOR.g, AIM_COLOR.b, 0f);
					}
					tk2dSprite bulletMarkSprite = GetSprite(bulletMarkSprites, i);
					if (bulletMarkSprite != null) {
						bulletMarkSprite.gameObject.transform.localPosition = new Vector3(info.posEnd.x, info.posEnd.y, basePosZ - i * 0.1f);
						bulletMarkSprite.gameObject.transform.localScale = Vector3.one;
						bulletMarkSprite.color = Color.white;
					}
					info.isEnd = true;
				}
			}
		}

		this.isEffectEnd = isEffectEnd;
	}

	private tk2dSprite GetSprite(tk2dSprite[] sprites, int index)
	{
		// An out-of-range index yields null, and callers then skip drawing; this happens, for
		// example, to targets added after StartEffect sized the mark array.
		if (index < 0 || index >= sprites.Length) {
			return null;
		}
		return sprites[index];
	}
	#endregion private methods.
		
	#region Public methods.
	// エフェクトの初期化.
	// スキルアウト後に実行するので、最初と一緒にはできない.
	private void SetupSkillObject(int _assetId)
	{
		//エフェクトモデルの取得
		assetId = _assetId;
		// An already loaded skill object is reused; the factory is asked for one only when none is
		// held.
		if (skillObj == null) {
			skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);		
		}
		if (skillObj != null) {
			skillObj.transform.parent = gameObject.transform;
			skillObj.transform.localPosition = Vector3.zero;
			spriteCollectionData = skillObj.GetComponentInChildren<tk2dSpriteCollectionData>();

			AudioSource[] sas = skillObj.GetComponents<AudioSource>();
			if (sas != null) {
				for (int i = 0, max = sas.Length; i < max; i++) {
					AudioSource sa = sas[i];
					if (sa == null || sa.clip == null) {
						continue;
					}
					string clipName = sa.clip.name;
					if (clipName == "co012r_skill_se01") {
						effectSe1 = sa.clip;
					} else if (clipName == "co012r_skill_se02") {
						effectSe2 = sa.clip;
					}
				}
			}
		}
	}

	public void SetupEffect(FieldRootController _fieldRoot, int _assetId, UnitController _unit)
	{
		gameObject.SetActive(true);
		SetupSkillObject(_assetId);
		unit = _unit;
		// Dispose sets the list to null, so the first setup after a stop creates a new one.
		if (aimMoveInfos != null) {
			aimMoveInfos.Clear();
		} else {
			aimMoveInfos = new List<AimMoveInfo>();
		}
		fieldRoot = _fieldRoot;
	}

	public float AddTarget(SkillController.StDefData defData, float baseDelayTime)
	{
		int index = aimMoveInfos.Count;
		int last = index - 1;
		// An even index is the first shot of a pair and an odd index is the second.
		int mod = index % 2;
		bool isFirstShot = (mod == 0);

		AimMoveInfo info = new AimMoveInfo();
		if (index < 2) {
			// baseDelayTime affects only the first pair. Both of its shots start from the unit's
			// position.
			info.moveTimeStart = baseDelayTime;
			if (isFirstShot) {
				info.posStart = unit.GetLocalPosition(0);
				info.posStart = new Vector3(info.posStart.x, info.posStart.y, basePosZ);
			} else {
				info.posStart = aimMoveInfos[last].posStart;
			}
		} else {
			if (isFirstShot) {
				// Later pairs start at a fixed 1.1 s spacing (0.5 + 0.5 + 0.1) per pair; index 2
				// and index 3 both start at 1.1 s. Each entry starts from the end point of the
				// entry two back, which is where the same aim sprite last stopped.
				info.moveTimeStart = (index / 2) * (aimMoveTime + bulletMarkTime + shotInterval);
			} else {
				info.moveTimeStart = aimMoveInfos[last].moveTimeStart;
			}
			info.posStart = aimMoveInfos[index - 2].posEnd;
		}

		// A random offset of up to ±30 on x and y keeps the marks from stacking exactly on the
		// defender.
		float ox = UnityEngine.Random.Range(-bulletMarkPosOffset, bulletMarkPosOffset);
		float oy = UnityEngine.Random.Range(-bulletMarkPosOffset, bulletMarkPosOffset);
		info.posEnd = defData.defender.GetLocalPosition(0);
		info.posEnd = new Vector3(info.posEnd.x + ox, info.posEnd.y + oy, basePosZ);

		// The second shot moves 0.1 s longer, so it lands shotInterval after the first. With
		// baseDelayTime 0.2, entry 0 ends at 0.7 and entry 1 at 0.8, and their marks end at 1.2
		// and 1.3.
		info.moveTime = aimMoveTime + mod * shotInterval;
		info.moveTimeEnd = info.moveTimeStart + info.moveTime;
		info.bulletMarkTimeEnd = info.moveTimeEnd + bulletMarkTime;
		info.spriteIndex = mod;
		aimMoveInfos.Add(info);
		return info.moveTimeEnd;
	}

	public void StartEffect()
	{
		// Without collection data or a prefab, no sprites are created, but the clock below still
		// starts.
		if (spriteCollectionData != null && commonPrefab != null) {
			int spriteId = spriteCollectionData.GetSpriteIdByName("co012_aim");
			aimSprites = new tk2dSprite[aimNum];
			for (int i = 0, max = aimSprites.Length; i < max; i++) {
				GameObject spriteObj = UnityEngine.Object.Instantiate(commonPrefab);
				if (spriteObj != null) {
					tk2dSprite sprite = spriteObj.GetComponent<tk2dSprite>();
					if (sprite != null) {
						spriteObj.name = "aim" + i;
						GameUtility.ChangeLayersRecursively(spriteObj, "Game");
						spriteObj.transform.SetParent(gameObject.transform);
						spriteObj.transform.localPosition = new Vector3(0f, 0f, basePosZ);
						sprite.SetSprite(spriteCollectionData, spriteId);
						sprite.color = new Color(AIM_COLOR.r, AIM_COLOR.g, AIM_COLOR.b, 0f);
					} else {
						// A prefab copy without a tk2dSprite is destroyed and its slot is stored
						// as null, which callers skip.
						UnityEngine.Object.DestroyObject(spriteObj);
					}
					aimSprites[i] = sprite;
				}
			}
			spriteId = spriteCollectionData.GetSpriteIdByName("co012_bulletmark");
			// The array is sized by the targets queued so far, so every AddTarget call must come
			// before this point.
			bulletMarkSprites = new tk2dSprite[aimMoveInfos.Count];
			for (int i = 0, max = bulletMarkSprites.Length; i < max; i++) {
				GameObject spriteObj = UnityEngine.Object.Instantiate(commonPrefab);
				if (spriteObj != null) {
					tk2dSprite sprite = spriteObj.GetComponent<tk2dSprite>();
					if (sprite != null) {
						spriteObj.name = "bulletMark" + i;
						GameUtility.ChangeLayersRecursively(spriteObj, "Game");
						spriteObj.transform.SetParent(gameObject.transform);
						spriteObj.transform.localPosition = new Vector3(0f, 0f, basePosZ);
						sprite.SetSprite(spriteCollectionData, spriteId);
						sprite.color = new Color(1f, 1f, 1f, 0f);
					} else {
						UnityEngine.Object.DestroyObject(spriteObj);
					}
					bulletMarkSprites[i] = sprite;
				}
			}
		}

		effectTime = 0f;
		isEffectEnd = false;
	}

	public void StopEffect()
	{
		Dispose();
		gameObject.SetActive(false);
	}

	private void Dispose()
	{
		effectTime = 0f;
		isEffectEnd = true;
		if (aimMoveInfos != null) {
			aimMoveInfos.Clear();
			aimMoveInfos = null;
		}
		if (aimSprites != null) {
			for (int i = 0, max = aimSprites.Length; i < max; i++) {
				if (aimSprites[i] != null) {
					UnityEngine.Object.DestroyObject(aimSprites[i].gameObject);
					aimSprites[i] = null;
				}
			}
			aimSprites = null;
		}
		if (bulletMarkSprites != null) {
			for (int i = 0, max = bulletMarkSprites.Length; i < max; i++) {
				if (bulletMarkSprites[i] != null) {
					UnityEngine.Object.DestroyObject(bulletMarkSprites[i].gameObject);
					bulletMarkSprites[i] = null;
				}
			}
			bulletMarkSprites = null;
		}
		spriteCollectionData = null;
		if (skillObj != null && assetId != 0) {
			UnitFactory.Instance.DestroySkillObject(assetId, skillObj);
		}
		skillObj = null;
		assetId = 0;

		if (fieldRoot != null) {
			fieldRoot.StopShake();
			fieldRoot = null;
		}
		effectSe1 = null;
		effectSe2 = null;
	}
	
	public void PlaySe2()
	{
		if (effectSe2 != null) {
			SoundManager.Instance.PlayOneShot(effectSe2);
		}
	}
	
	/// <summary>
	/// Unity runs this only when it is started as a coroutine. After the delay it makes every
	/// bullet mark transparent and shakes the field for 0.5 s.
	/// </summary>
	public IEnumerator HideBulletMarks(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		if (bulletMarkSprites != null) {
			for (int i = 0, max = bulletMarkSprites.Length; i < max; i++) {
				bulletMarkSprites[i].color = new Color(1f, 1f, 1f, 0f);
			}
		}

		PlayFieldShake(0.5f);
	}
	
	public tk2dSpriteCollectionData GetSpriteCollectionData()
	{
		return spriteCollectionData;
	}

	// Private methods.=
	private void PlayFieldShake(float shakeTime)
	{
		// A shake already in progress is left alone rather than restarted. A new shake gets a
		// random power between 4 and 8.
		if (fieldRoot != null && !fieldRoot.IsShaking()) {
			float rand = UnityEngine.Random.Range(shakePowerMin, shakePowerMax);
			fieldRoot.StartShake(shakeTime, rand);
		}
	}
	#endregion Public methods.

	//=Classes=
	public class AimMoveInfo
	{
		public float moveTime;
		public Vector3 posStart = Vector3.zero;
		public Vector3 posEnd = Vector3.zero;
		public float moveTimeStart;
		public float moveTimeEnd;
		public float bulletMarkTimeEnd;
		public int spriteIndex;
		public bool isAimFlashed;
		public bool isSePlayed;
		public bool isEnd;
	}
}
