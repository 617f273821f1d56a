/*
 * Plays a timed full-screen skill presentation. StartEffect loads a skill asset for its sound
 * clips, builds a tinted background sized to the camera and resets the state flags. Update then
 * drives it frame by frame: it fades the background in, spawns the feather and ripple effects
 * once, holds until the end time, fades out and calls Dispose. Ripple sounds repeat through a
 * chain of Invoke calls, and Dispose releases the run and deactivates the object.
 */
using System;
using UnityEngine;

/// <summary>
/// スキル キャラクター演出 キャル「魔女譚 グリモアの憂鬱」限定バトルスキル
/// </summary>
public class SkillCo013H : MonoBehaviour
{
	// 画面サイズ定義
	private const float MAX_SCREEN_SIZE_X = 900f;
	private const float MAX_SCREEN_SIZE_Y = 1600f;

	/// <summary>
	/// Nonzero only while a skill object is held; Dispose uses it to return that object and then
	/// resets it to zero.
	/// </summary>
	private int assetId;
	private GameObject skillObj = null;	// アセット
	private AudioClip featherStartSe = null;
	private AudioClip rippleStartSe = null;
	private GameObject effFeatherObj = null;
	private EffectController effFeatherCtrl = null;
	private GameObject effRippleObj = null;
	private EffectController effRippleCtrl = null;

	[SerializeField]
	private GameObject bgPfb = null;
	private GameObject bgObj = null;
	private tk2dSlicedSprite bgSprite = null;
	/// <summary>
	/// Alpha starts at zero so the background is invisible until Update's fade-in raises it toward
	/// fadeAlpha.
	/// </summary>
	private readonly Color bgColor = new Color(192f / 255f, 48f / 255f, 202f / 255f, 0f / 255f);	// RGB:C030CAを使っているがalpha1はつかわない

	// フェード定義
	private const float fadeinPeriod = 0.5f;
	private const float fadeoutPeriod = 0.5f;
	private const float fadeAlpha = 0.5f;
	/// <summary>
	/// Seconds since StartEffect at which the hold ends and the fade-out begins, so a run lasts
	/// about 3.5 + 0.5 = 4 seconds.
	/// </summary>
	private const float effectEndTimeMax = 3.5f;

	// 演出に使う値
	private const float basePosZ = -62f;	// 背景基準Z座標:エフェクトがそれより背面に出力される
	private const float rippleSeDelay = 0.7f;	// 波紋SE開始までの遅延
	private const float rippleSeIntervalMin = 0.3f;	// 波紋SE再生間隔の最小値
	private const float rippleSeIntervalMax = 0.8f;	// 波紋SE再生間隔の最大値

	// アニメーション用のステート
	private float effectTime = 0f;	// 経過時間
	private float effectEndTime = 0f;	// エフェクト終了し始めた時間
	/// <summary>
	/// These flags start true so Update returns at once until StartEffect clears them.
	/// </summary>
	private bool isEffectStarted = true;	// エフェクト初回フラグ
	private bool isEffectEnd = true;	// エフェクト終了フラグ
	private bool isEnd = true;	// キャラクター演出終了フラグ

	// Update is called once per frame
	void Update ()
	{
		if (isEnd) {
			return;
		}

		// 経過時間
		effectTime += Time.deltaTime;

		// 開始フェードインのうち
		if (effectTime < fadeinPeriod) {
			if (bgSprite != null) {
				// Alpha rises linearly from zero: at 0.25 s progress is 0.5 and alpha is 0.5 × 0.5
				// = 0.25.
				float progress = effectTime / fadeinPeriod;
				float alpha = fadeAlpha * progress;
				bgSprite.color = new Color(bgSprite.color.r, bgSprite.color.g, bgSprite.color.b, alpha);
			}
		}
		// 開始フェードイン後
		else if (!isEffectStarted) {
			// 羽根吹雪
			effFeatherObj = GameFactory.Instance.CreateEffect(GameEffect.Co013Feather);
			effFeatherObj.transform.SetParent(this.gameObject.transform);	// カメラに影響しない親
			effFeatherObj.transform.localPosition = new Vector3(0f, 0f, -900f);
			effFeatherCtrl = effFeatherObj.GetComponent<EffectController>();
			if (effFeatherCtrl != null) {
				effFeatherCtrl.Play();
			}
			// 羽根SE
			if (featherStartSe != null) {
				SoundManager.Instance.PlayOneShot(featherStartSe);
			}

			// 波紋
			effRippleObj = GameFactory.Instance.CreateEffect(GameEffect.Co013Ripple);
			effRippleObj.transform.SetParent(this.gameObject.transform);	// カメラに影響しない親
			effRippleObj.transform.localPosition = new Vector3(0f, 0f, -63f);
			effRippleCtrl = effRippleObj.GetComponent<EffectController>();
			if (effRippleCtrl != null) {
				effRippleCtrl.Play();
			}
			// 波紋SE遅延再生
			Invoke("PlayRippleSe", rippleSeDelay);

			// 初回終了
			if (bgSprite != null) {
				// Snaps alpha to the full 0.5, since the last fade-in frame can stop short of it.
				bgSprite.color = new Color(bgSprite.color.r, bgSprite.color.g, bgSprite.color.b, fadeAlpha);
			}
			isEffectStarted = true;
		}
		// 終了フェードのうち
		else if (!isEffectEnd) {
			// 終了開始
			if (effectTime >= effectEndTimeMax) {
				isEffectEnd = true;
				effectEndTime = effectTime;
			}
		}
		// 終了フェードアウト
		else {
			// Example: 0.25 s after the hold ends, progress is 0.5 and the lerp gives alpha 0.25;
			// after 0.5 s progress exceeds 1 and the run is torn down.
			float progress = (effectTime - effectEndTime) / fadeoutPeriod;
			// 終了フェードアウト終了で演出終了
			if (progress > 1f) {
				isEnd = true;
				Dispose();
			} else {
				// 終了フェードアウト中
				if (bgSprite != null) {
					float alpha = Mathf.Lerp(fadeAlpha, 0f, progress);
					bgSprite.color = new Color(bgSprite.color.r, bgSprite.color.g, bgSprite.color.b, alpha);
				}
			}
		}
	}

	/// <summary>
	/// 演出開始
	/// </summary>
	public void StartEffect(int _assetId, tk2dCustomCamera _camera)
	{
		// Releases anything left from a previous run first; Dispose also deactivates the object,
		// so it is reactivated right after.
		Dispose();
		this.gameObject.SetActive(true);

		// アセット
		assetId = _assetId;
		skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);
		if (skillObj != null) {
			AudioSource[] audioSources = skillObj.GetComponents<AudioSource>();
			if (audioSources != null) {
				for (int i = 0; i < audioSources.Length; i++) {
					AudioSource audioSource = audioSources[i];
					if (audioSource == null || audioSource.clip == null) {
						continue;
					}

					// Clips are chosen by exact name; other clips are ignored, and a missing one
					// leaves its field null, which the play calls skip.
					string name = audioSource.clip.name;
					if (name == "co013_h_eff_se01") {
						rippleStartSe = audioSource.clip;
					} else if (name == "co013_h_eff_se02") {
						featherStartSe = audioSource.clip;
					}
				}
			}
		}

		// 背景
		if (bgPfb != null) {
			bgObj = GameObject.Instantiate(bgPfb);
			if (bgObj != null) {
				bgObj.name = "bg";	// "GameObject(Clone)"を"bg(Clone)"へ変更したかっただけ
				GameUtility.ChangeLayersRecursively(bgObj, "Game");
				bgObj.transform.SetParent(this.gameObject.transform);	// カメラに影響しない親

				bgObj.transform.localPosition = new Vector3(0f, 0f, basePosZ);	// 対象のキャラクタ座標はあてにならないので演出コンポーネント位置に合わせる

				// 演出の責任を持っていて都合がいいのでGameUtilitiesではなくこちらからスクリーン座標を取りに行く
				bgSprite = bgObj.GetComponent<tk2dSlicedSprite>();
				if (bgSprite != null) {
					// サイズセット
					float width = MAX_SCREEN_SIZE_X;
					float height = MAX_SCREEN_SIZE_Y;
					if (_camera != null) {
						Vector2 screenSize = _camera.ScaledResolution;	// ScaledResolutionはFixWidthAndHeightの設定値を画面比率で合わせた値でstaticなResolutionより有効
						width = screenSize.x + 100f;	// 念のため100f分大きくする
						height = screenSize.y + 100f;	// 念のため100f分大きくする
					}
					bgSprite.dimensions = new Vector2(width, height);

					// 色を設定
					bgSprite.color = bgColor;
				}
			}
		}

		// アニメーション用のステート
		effectTime = 0f;	// 経過時間
		effectEndTime = 0f;	// エフェクト終了し始めた時間
		isEffectStarted = false;	// エフェクト初回フラグ
		isEffectEnd = false;	// エフェクト終了フラグ
		isEnd = false;	// キャラクター演出終了フラグ
	}

	/// <summary>
	/// アンロードなど
	/// </summary>
	private void Dispose()
	{
		// 効果音
		featherStartSe = null;
		// Clearing the ripple clip makes any pending PlayRippleSe call play nothing, and because
		// isEnd is set it does not reschedule.
		rippleStartSe = null;

		// 羽根
		if (effFeatherCtrl != null) {
			effFeatherCtrl.Stop();
			effFeatherCtrl = null;
		}
		effFeatherObj = null;
		// 波紋
		if (effRippleCtrl != null) {
			effRippleCtrl.Stop();
			effRippleCtrl = null;
		}
		effRippleObj = null;

		// 背景
		if (bgObj != null) {
			GameObject.Destroy(bgObj);
			bgObj = null;
		}

		// スキル
		if (skillObj != null && assetId != 0) {
			UnitFactory.Instance.DestroySkillObject(assetId, skillObj);
		}
		skillObj = null;

		assetId = 0;

		isEnd = true;
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// 波紋SE遅延再生受付
	/// </summary>
	private void ReservePlayRippleSe()
	{
		// Each repeat waits a random 0.3 to 0.8 s, so the sounds land at irregular intervals.
		Invoke("PlayRippleSe", UnityEngine.Random.Range(rippleSeIntervalMin, rippleSeIntervalMax));
	}
	/// <summary>
	/// 波紋SE再生
	/// </summary>
	private void PlayRippleSe()
	{
		if (rippleStartSe != null) {
			SoundManager.Instance.PlayOneShot(rippleStartSe);
		}

		// キャラクター演出が終了と同時に終わるとこが途中で切れたような印象を与え、めんどくさいので3秒あたりで終わらせる
		if (effectTime < 3f && !isEnd) {
			// 次の再生を受け付ける
			ReservePlayRippleSe();
		}
	}
}
