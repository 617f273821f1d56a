/*
 * Shows a skill effect over a unit on a fixed timeline, with a dark background that fades in,
 * holds, and fades out. StartEffect first disposes of any earlier run. It then loads the skill
 * object from UnitFactory and places it at the unit's position. It swaps one particle material,
 * finds the effect controller and sound clip, and builds a background sized to the camera. Update
 * drives everything from effectTime. On its first frame it plays the effect and schedules the
 * sound. After fadeoutEndTime, StopEffect tears down the objects and deactivates this one.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System;

/// <summary>
/// Co011 殺意の波動PT.
/// </summary>
public class SkillCo011s2 : MonoBehaviour
{
	//=Const=
	private const float MAX_SCREEN_SIZE_X = 900f;
	private const float MAX_SCREEN_SIZE_Y = 1600f;
	private const float fadeinPeriod = 0.5f;
	private const float effectEndTime = 3.8f;
	private const float fadeoutEndTime = 4.3f;
	/// <summary>
	/// 4.3 - 3.8 gives a 0.5 s fade-out.
	/// </summary>
	private const float fadeoutPeriod = fadeoutEndTime - effectEndTime;
	private const float fadeAlpha = 0.3f;
	private const float bgPosZ = -62f;
	private const float effectPosZ = -600f;
	private const float sePlayStartTime = 0.47f;

	//=購入=
	[SerializeField]
	private Material effMaterial;	// エフェクト用マテリアル

	//=非購入=
	[SerializeField]
	private GameObject bgPfb;
	
	//=private=
	private int assetId;
	private GameObject skillObj;
	private EffectController effCtrl;
	private AudioClip se;
	
	private GameObject bgObj;
	private tk2dSlicedSprite bgSprite;
	private float effectTime;
	private readonly Color bgColor = new Color(0f, 0f, 0f, 0f);
	/// <summary>
	/// Dispose sets this to true and StartEffect sets it to false. Play and the delayed sound
	/// therefore happen only on the first Update after StartEffect.
	/// </summary>
	private bool isEffectStarted = true;

	//処理やめるフラグ.
	private bool isEnd = true;

	//=プロパティ=
	public bool IsEnd { get { return isEnd; } }

	#region MonoBehaviour methods.
	void Update()
	{
		if (isEnd) {
			return;
		}

		effectTime += Time.deltaTime;
		if (effectTime < effectEndTime) {

			// 背景フェードイン.
			if (bgSprite != null) {
				// At effectTime 0.25 the ratio is 0.5 and alpha is 0.15. From 0.5 s on, alpha
				// holds at 0.3 until effectEndTime.
				float timeRatio = effectTime / fadeinPeriod;
				if (timeRatio > 1.0f) {
					timeRatio = 1.0f;
				}
				float fade = Mathf.Lerp(0f, fadeAlpha, timeRatio);
				bgSprite.color = new Color(bgSprite.color.r, bgSprite.color.g, bgSprite.color.b, fade);
			}

			if (!isEffectStarted) {
				isEffectStarted = true;
				if (effCtrl != null) {
					effCtrl.Play();
				}

				// Invoke finds PlaySe by its name string, so renaming that method breaks this call
				// without a compile error. If Dispose runs first, se is null and PlaySe does
				// nothing.
				Invoke ("PlaySe", sePlayStartTime);
			}
		} else if (effectTime < fadeoutEndTime) {
			// 背景フェードアウト.
			float timeRatio = (effectTime - effectEndTime) / fadeoutPeriod;
			if (bgSprite != null) {
				float fade = Mathf.Lerp(fadeAlpha, 0f, timeRatio);
				bgSprite.color = new Color(bgSprite.color.r, bgSprite.color.g, bgSprite.color.b, fade);
			}
		} else {
			if (bgSprite != null) {
				bgSprite.color = new Color(bgSprite.color.r, bgSprite.color.g, bgSprite.color.b, 0f);
			}
			StopEffect();
		}
	}
	#endregion MonoBehaviour methods.
	
	#region Public methods.
	public void StartEffect(int _assetId, UnitController _unit, tk2dCustomCamera _camera)
	{
		// Calling StartEffect again first returns the earlier skill object and destroys the
		// earlier background before loading new ones.
		Dispose();
		gameObject.SetActive(true);
		
		//エフェクトモデルの取得
		assetId = _assetId;
		skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);
		if ( skillObj != null ) {
			GameUtility.ChangeLayersRecursively (skillObj, "Game");
			skillObj.transform.SetParent(gameObject.transform);
			Vector3 unitPos = _unit.GetLocalPosition(0);
			skillObj.transform.localPosition = new Vector3(unitPos.x, unitPos.y, effectPosZ);

			ParticleSystem[] pss = skillObj.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem p in pss) {
				if (p.name == "co011_eff_ss09") {
					ParticleSystemRenderer psrd = p.GetComponent<ParticleSystemRenderer>();
					psrd.material = effMaterial;
				}
			}

			// The EffectController is looked up on the first child. If that child has none, one is
			// added to the skill object itself.
			Transform go = skillObj.transform.GetChild(0);
			if (go != null) {
				effCtrl = go.gameObject.GetComponent<EffectController>();
				if (effCtrl == null) {
					effCtrl = skillObj.AddComponent<EffectController>();
				}
			}

			AudioSource[] sas = skillObj.GetComponents<AudioSource>();
			if (sas != null) {
				for (int i = 0, max = sas.Length; i < max; i++) {
					AudioSource sa = sas[i];
					if (sa == null || sa.clip == null) {
						continue;
					}
					string clipName = sa.clip.name;
					if (clipName == "co011_eff_ss_se") {
						se = sa.clip;
					}
				}
			}
		}

		//bg作成
		if (bgPfb != null) {
			bgObj = Instantiate (bgPfb);
			if (bgObj != null) {
				bgObj.name = "bg";
				GameUtility.ChangeLayersRecursively (bgObj, "Game");
				bgObj.transform.SetParent (gameObject.transform);
				bgObj.transform.localPosition = new Vector3 (0f, 0f, bgPosZ);
				bgSprite = bgObj.GetComponent<tk2dSlicedSprite> ();
				if (bgSprite != null) {
					var dim_x = MAX_SCREEN_SIZE_X;
					var dim_y = MAX_SCREEN_SIZE_Y;
					if (_camera != null) {
						var resolution = _camera.ScaledResolution;
						// The background covers the camera's scaled resolution plus 100 on each
						// axis; for example, 1080x1920 gives 1180x2020. Without a camera it uses
						// 900x1600.
						dim_x = resolution.x + 100f;
						dim_y = resolution.y + 100f;
					}
					bgSprite.dimensions = new Vector2 (dim_x, dim_y);
					// bgColor has alpha 0, so the background stays invisible until the fade-in in
					// Update.
					bgSprite.color = bgColor;
				}
			}
		}

		effectTime = 0f;
		isEffectStarted = false;
		isEnd = false;
	}

	public void StopEffect()
	{
		isEnd = false;
		Dispose();
	}

	private void Dispose()
	{
		se = null;

		if (bgObj != null) {
			bgSprite = null;
			UnityEngine.Object.Destroy(bgObj);
			bgObj = null;
		}

		if (effCtrl != null) {
			effCtrl.Stop();
			effCtrl = null;
		}

		// The object goes back to the factory only when an id is set. Resetting assetId to 0 below
		// keeps a second Dispose from returning it again.
		if (skillObj != null && assetId != 0) {
			UnitFactory.Instance.DestroySkillObject(assetId, skillObj);
		}

		skillObj = null;
		assetId = 0;
		isEffectStarted = true;
		isEnd = true;
		// Deactivating the object also stops Update from running until the next StartEffect.
		gameObject.SetActive(false);
	}

	private void PlaySe() {
		if (se != null) {
			SoundManager.Instance.PlayOneShot(se);
		}
	}
	#endregion Public methods.
}
