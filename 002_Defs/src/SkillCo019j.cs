/*
 * Plays a timed skill effect. StartEffect loads a skill object for an asset id, parents it under
 * this object, creates a black translucent background sized to the camera, and resets the timers.
 * Each frame, Update advances effectTime, fades the background in and out, and fires the mark
 * sound, the mark effect at the unit's position and the light effect, each once, as their start
 * times pass. When effectTime reaches effectEndTime, or StopEffect is called, Dispose stops the
 * effects, destroys the background, passes the skill object to UnitFactory.DestroySkillObject and
 * deactivates this GameObject. Callers can poll IsEnd.
 */
using UnityEngine;

public class SkillCo019j : MonoBehaviour
{
	private const float MAX_SCREEN_SIZE_X = 900f;
	private const float MAX_SCREEN_SIZE_Y = 1600f;

	private int assetId;
	private tk2dSpriteCollectionData spriteCollectionData;

	private GameObject skillObj;

	[SerializeField]
	private GameObject bgPfb;
	private tk2dSlicedSprite bgSprite;

	/// <summary>
	/// Local Z of the skill object under this object; the background uses bgPosZ instead.
	/// </summary>
	private float basePosZ = -62f;

	private float bgPosZ = -2;
	private float bgMaxAlpha = 0.5f;
	private float bgFadePeriod = 0.2f;

	/// <summary>
	/// Start times in seconds of effectTime: the mark sound at 0.8, the mark effect at 1.0, the
	/// light effect at 2.6 and the end at 5.3, which is also what MaxWaitTime reports.
	/// </summary>
	private float effectMarkStartTime = 1f;
	private float seMarkStartTime = 0.8f;
	private float effectLightStartTime = 2.6f;
	private float effectEndTime = 5.3f;

	/// <summary>
	/// Starts true so Update does nothing until StartEffect clears it; Dispose sets it back.
	/// </summary>
	private bool isEffectEnd = true;
	public bool IsEnd
	{
		get { return isEffectEnd; }
	}
	public float MaxWaitTime
	{
		get { return effectEndTime; }
	}

	private UnitController unit;

	private EffectController effectMark;
	private EffectController effectLight;

	private AudioClip seMark;
	private AudioClip seMarkFast;
	private AudioClip seLight;

	/// <summary>
	/// Seconds since StartEffect, summed from Time.deltaTime, so it follows the game's time scale.
	/// </summary>
	private float effectTime;
	/// <summary>
	/// Each flag makes its cue fire once per run; StartEffect clears them and Dispose sets them so
	/// nothing fires after stopping.
	/// </summary>
	private bool isSeMarkPlayed = false;
	private bool isEffectMarkPlayed = false;
	private bool isEffectLightPlayed = false;


	void Update()
	{
		UpdateEffect();
	}


	void UpdateEffect()
	{
		if (isEffectEnd)
		{
			return;
		}

		effectTime += Time.deltaTime;

		if (effectTime < effectEndTime)
		{
			if (bgSprite != null)
			{
				// Fade in over the first 0.2 s: at effectTime 0.1, p = 0.5 and alpha = 0.25.
				if (effectTime < bgFadePeriod)
				{
					float p = effectTime / bgFadePeriod;
					float alpha = Mathf.Lerp(0f, bgMaxAlpha, p);
					bgSprite.color = new UnityEngine.Color(0f, 0f, 0f, alpha);
				}
				else if (effectTime > effectEndTime - bgFadePeriod)
				{
					// Fade out over the last 0.2 s: at 5.2, p = (5.2 - 5.1) / 0.2 = 0.5 and alpha
					// = 0.25; the clamp keeps p at most 1.
					float p = (effectTime - (effectEndTime - bgFadePeriod)) / bgFadePeriod;
					if (p > 1f)
					{
						p = 1f;
					}
					float alpha = Mathf.Lerp(bgMaxAlpha, 0f, p);
					bgSprite.color = new UnityEngine.Color(0f, 0f, 0f, alpha);
				}
				else if (bgSprite.color.a != bgMaxAlpha)
				{
					// Between the fades alpha is held at 0.5, written only when it differs.
					bgSprite.color = new UnityEngine.Color(0f, 0f, 0f, bgMaxAlpha);
				}
			}

			// Cues are checked independently with strict greater-than, so one long frame can fire
			// several of them together.
			if (!isEffectLightPlayed && effectTime > effectLightStartTime)
			{
				isEffectLightPlayed = true;

				if (effectLight != null)
				{
					effectLight.transform.localPosition = Vector3.zero;
					effectLight.Play();
					SoundManager.Instance.PlayOneShot(seLight);
				}
			}

			if (!isSeMarkPlayed && effectTime > seMarkStartTime) 
			{
				isSeMarkPlayed = true;

				if (unit != null) 
				{
					// The fast clip is chosen when the battle speed setting is on; the sound plays
					// only when a unit was given.
					SoundManager.Instance.PlayOneShot (GamePlayManager.Instance.EnableBtlSpeed ? seMarkFast : seMark);
				}
			}

			if (!isEffectMarkPlayed && effectTime > effectMarkStartTime)
			{
				isEffectMarkPlayed = true;

				if (effectMark != null && unit != null)
				{
					// The mark effect is moved to the unit's position from GetLocalPosition(0) at
					// the moment it fires, not at start.
					effectMark.transform.localPosition = unit.GetLocalPosition(0);
					effectMark.Play();
				}
			}
		}
		else
		{
			// Past the end time the background is cleared, then Dispose releases everything and
			// deactivates this object.
			if (bgSprite != null)
			{
				bgSprite.color = new UnityEngine.Color(0f, 0f, 0f, 0f);
			}
			isEffectEnd = true;
			Dispose();
		}
	}

	/// <summary>
	/// Returns the object's EffectController, adding one if missing, and sets it to neither play
	/// nor remove itself on its own and not use the factory, so playback follows only the Play and
	/// Stop calls here.
	/// </summary>
	EffectController GetEffectController(GameObject obj)
	{
		EffectController effectController = obj.GetComponent<EffectController>();
		if (effectController == null)
		{
			effectController = obj.AddComponent<EffectController>();
		}
		effectController.autoRemove = false;
		effectController.playAutomatically = false;
		effectController.useFactory = false;
		return effectController;
	}

	EffectController GetEffectControllerByNodeName(GameObject obj, string nodeName)
	{
		// Looks up a child by name and returns null when it is absent.
		Transform childTransform = obj.transform.Find(nodeName);
		if (childTransform != null)
		{
			return GetEffectController(childTransform.gameObject);
		}
		return null;
	}

	void SetupSkillObject(int _assetId)
	{
		assetId = _assetId;

		// An existing skill object is reused; otherwise one is requested from UnitFactory by asset
		// id.
		if (skillObj == null) 
		{
			skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);
		}
		if (skillObj != null)
		{
			skillObj.transform.parent = this.gameObject.transform;
			skillObj.transform.localPosition = new Vector3(0f, 0f, basePosZ);

			// spriteCollectionDataを取得
			spriteCollectionData = skillObj.GetComponentInChildren<tk2dSpriteCollectionData>();

			// マテリアルを設定
			SetMaterials(skillObj);

			// 必要なNodeを取得
			effectMark = GetEffectControllerByNodeName(skillObj, "co019_eff_mark");
			GameUtility.ChangeLayersRecursively(effectMark.gameObject, "Game");
			effectLight = GetEffectControllerByNodeName(skillObj, "co019_eff_light");
			GameUtility.ChangeLayersRecursively(effectLight.gameObject, "Game");

			// Clips are taken from the AudioSource components on the skill object root by clip
			// name; any not found stay null.
			AudioSource[] sources = skillObj.GetComponents<AudioSource> ();
			if (sources != null) {
				for (int i=0; i<sources.Length; i++) {
					AudioSource source = sources [i];
					if (source == null || source.clip == null) continue;
					if (source.clip.name == "co019j_skill_se01") {
						seMark = source.clip;
					} else if (source.clip.name == "co019j_skill_se01_fast") {
						seMarkFast = source.clip;
					} else if (source.clip.name == "co019j_skill_se02") {
						seLight = source.clip;
					}
				}
			}
		}
	}

	protected void SetMaterials(GameObject skillObj)
	{
		// Replaces renderer materials, and for "light" also the mesh, with shared ones from
		// GameFactory, chosen by each particle system's name; systems with other names keep their
		// own.
		foreach (ParticleSystem ps in skillObj.GetComponentsInChildren<ParticleSystem>())
		{
			switch (ps.name)
			{
			case "line01":
			case "line_light":
				ParticleSystemRenderer renderer = ps.GetComponent<ParticleSystemRenderer> ();
				renderer.material = GameFactory.Instance.GetCommonMaterial (CommonMaterial.EffSkillReady03);
				break;
			case "base":
				ParticleSystemRenderer renderer2 = ps.GetComponent<ParticleSystemRenderer> ();
				renderer2.material = GameFactory.Instance.GetCommonMaterial (CommonMaterial.EffBossAura01);
				break;
			case "light":
				ParticleSystemRenderer renderer3 = ps.GetComponent<ParticleSystemRenderer> ();
				renderer3.mesh = GameFactory.Instance.GetCommonMesh (CommonMesh.P01NormalAttack);
				renderer3.material = GameFactory.Instance.GetCommonMaterial (CommonMaterial.EffKyouka3Material);
				break;
			case "line02":
				ParticleSystemRenderer renderer4 = ps.GetComponent<ParticleSystemRenderer> ();
				renderer4.material = GameFactory.Instance.GetCommonMaterial (CommonMaterial.EffSkillReady02);
				break;
			case "mark_light":
			case "kira02":
				ParticleSystemRenderer renderer5 = ps.GetComponent<ParticleSystemRenderer> ();
				renderer5.material = GameFactory.Instance.GetCommonMaterial (CommonMaterial.EffSkillHit04Mat03);
				break;
			case "curtain01":
			case "curtain02":
			case "curtain03":
				ParticleSystemRenderer renderer6 = ps.GetComponent<ParticleSystemRenderer> ();
				renderer6.material = GameFactory.Instance.GetCommonMaterial (CommonMaterial.EffBdm01);
				break;
			case "kira01":
				ParticleSystemRenderer renderer7 = ps.GetComponent<ParticleSystemRenderer> ();
				renderer7.material = GameFactory.Instance.GetCommonMaterial (CommonMaterial.EffSkillHit04Mat02);
				break;
			}
		}
	}

	public void StartEffect(int _assetId, UnitController _unit, tk2dCustomCamera _camera)
	{
		// Any previous run is cleaned up first, which also deactivates this object, so it is
		// reactivated below.
		StopEffect();

		// With no unit nothing starts and the object stays inactive after the StopEffect call.
		if (_unit == null)
		{
			return;
		}

		this.gameObject.SetActive(true);


		assetId = _assetId;

		// スキルオブジェクトをセットアップ
		SetupSkillObject(assetId);

		// 背景生成
		if (bgPfb != null)
		{
			GameObject tmpBgObj = GameObject.Instantiate(bgPfb);
			if (tmpBgObj != null)
			{
				tmpBgObj.name = "bg";
				GameUtility.ChangeLayersRecursively(tmpBgObj, "Game");
				tmpBgObj.transform.SetParent(this.gameObject.transform);
				tmpBgObj.transform.localPosition = new Vector3(0f, 0f, bgPosZ);

				bgSprite = tmpBgObj.GetComponent<tk2dSlicedSprite>();
				if (bgSprite != null)
				{
					// Without a camera the background is 900 by 1600; with one it is the scaled
					// resolution plus 100 each way, e.g. 720 by 1280 gives 820 by 1380.
					float width = MAX_SCREEN_SIZE_X;
					float height = MAX_SCREEN_SIZE_Y;
					if (_camera != null)
					{
						Vector2 size = _camera.ScaledResolution;
						width = size.x + 100f;
						height = size.y + 100f;
					}
					bgSprite.dimensions = new Vector2(width, height);
					// Starts fully transparent; UpdateEffect fades it in.
					bgSprite.color = new Color(0f, 0f, 0f, 0f);
				}
				else
				{
					// An instance without a sliced sprite is destroyed and bgSprite stays null, so
					// the fades are skipped.
					DestroyObject(tmpBgObj);
				}
			}
		}

		isSeMarkPlayed = false;
		isEffectMarkPlayed = false;
		isEffectLightPlayed = false;

		unit = _unit;

		// ゲーム内時間を記録
		effectTime = 0f;

		// Cleared last, after all state is set, so Update begins the timeline on the next frame.
		isEffectEnd = false;
	}

	public void StopEffect()
	{
		Dispose();
	}

	void Dispose()
	{
		// オブジェクトの開放
		effectTime = effectEndTime;
		// Moving effectTime to the end and setting every flag keeps any cue from firing until
		// StartEffect resets them.
		isEffectEnd = true;
		isSeMarkPlayed = true;
		isEffectMarkPlayed = true;
		isEffectLightPlayed = true;

		// Node関連
		if (effectMark != null)
		{
			effectMark.Stop();
			effectMark = null;
		}

		if (effectLight != null)
		{
			effectLight.Stop();
			effectLight = null;
		}
		if (bgSprite != null)
		{
			DestroyObject(bgSprite.gameObject);
			bgSprite = null;
		}

		spriteCollectionData = null;

		// シーン上のスキルオブジェクトも停止
		if (skillObj != null && assetId != 0)
		{
			UnitFactory.Instance.DestroySkillObject(assetId, skillObj);
		}
		skillObj = null;

		assetId = 0;
		unit = null;

		seMark = null;
		seMarkFast = null;
		seLight = null;

		// Deactivating stops Update until StartEffect reactivates this object.
		this.gameObject.SetActive(false);
	}

}
