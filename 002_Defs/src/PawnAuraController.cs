/*
 * Shows and hides a pawn aura built from particle controllers. While the aura is active, not
 * paused and isScalingAura is set, each frame picks a fresh random scale from 1.25 to 1.35. Pause
 * freezes this jitter and passes the flag to every particle controller.
 */
using UnityEngine;

public class PawnAuraController : MonoBehaviour
{
	// パーティクルアニメーション用コントローラー
	public DropPawnAuraParticleController[] particles;
	// ポーズ中フラグ
	private bool isPause = false;

	// ドロップ用ポーンのオーラのスケールの切り替え用
	public bool isScalingAura = true;

	// ドロップ時のオーラ初期スケールレート
	private readonly float baseScaleRate = 1.25f;

	public void Pause(bool flag)
	{
		isPause = flag;

		// A null particles array is skipped here and in StartParticle and HideParticle, so the
		// aura still works without particles.
		if (particles != null)
		{
			for (int i = 0; i < particles.Length; i++)
			{
				particles[i].Pause(flag);
			}
		}
	}

	// Use this for initialization
	void Start() 
	{

	}
	
	// Update is called once per frame
	void Update() 
	{
		if (isPause) { return; }

		// オーラ表示をスタートするとスケールを更新
		if (gameObject.activeSelf && isScalingAura)
		{
			transform.localScale = Vector3.one * Random.Range(baseScaleRate, baseScaleRate + 0.1f);
		}
	}

	public void Show(bool withParticle)
	{
		UnityUtility.Active(gameObject);
		if (withParticle)
		{
			StartParticle();
		}

	}

	public void Hide()
	{
		HideParticle();
		UnityUtility.Deactive(gameObject);
	}

	public void StartParticle()
	{
		// パーティクル
		if (particles != null)
		{
			for (int i = 0; i < particles.Length; i++)
			{
				particles[i].StartAnimation();
			}
		}
	}

	public void HideParticle()
	{
		// パーティクル
		if (particles != null)
		{
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].StopAnimation();
			}
		}
	}
}
