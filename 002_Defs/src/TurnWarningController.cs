/*
 * Flashes every child sliced sprite red as a warning when one to three turns remain. While not
 * paused, it keeps the sprites solid at zero turns and hides them with more turns left or in an
 * endurance area. Each flash is a half sine of alpha lasting Times[ZanTurn], followed by a pause
 * of Intervals[ZanTurn], both re-read every frame.
 */
using UnityEngine;

public class TurnWarningController : TurnWarningBaseController
{
	// =============================================


	// 毎ターンのアニメーションにかかる時間
	readonly float[] Times = { TIME0, TIME1, TIME2, TIME3 };
	const float TIME0 = 0.8f;
	const float TIME1 = 0.8f;
	const float TIME2 = 1.2f;
	const float TIME3 = 1.8f;
	// もしInterval値があるなら、Timeと加算して使う
	readonly float[] Intervals = { 0, 0, CHARGE_INTERVAL, END_INTERVAL };
	const float END_INTERVAL		= 0.2f;
	const float CHARGE_INTERVAL		= 0.1f;

	tk2dSlicedSprite[] sprites;

	private float animationTimer = 0f;
	bool isInterval = false;

	// ================================================================

	void Start()
	{
		sprites = gameObject.GetComponentsInChildren<tk2dSlicedSprite>();
	}

	void Update()
	{
        // エンデュランス系であればなにもしない。
        if (3 < GamePlayManager.Instance.ZanTurn
            || GamePlayManager.Instance.IsEnduranceArea)
        {
            SetAlpha(0f);
            return;
        }

        if (GamePlayManager.Instance.ZanTurn == 0)
        {
            SetAlpha(1f);
            return;
        }

        if (isPause)
        {
            return;
        }

        animationTimer += Time.deltaTime;

        // 間隔を開ける場合の計算
        if (isInterval)
        {
            // With 3 turns left this gives a 1.8 s flash and then a 0.2 s gap; with 1 turn left
            // the gap entry is 0, so the next flash starts after one frame.
            if (animationTimer > Intervals[GamePlayManager.Instance.ZanTurn])
            {
                animationTimer = 0f;
                isInterval = false;
            }
            return;
        }

        float t = Times[GamePlayManager.Instance.ZanTurn];
        if (animationTimer < t)
        {
            // Alpha rises and falls once over t: with 2 turns left t is 1.2, so at 0.6 s alpha is
            // sin 90°, which is 1.
            float sin_v = Mathf.Sin((180f * this.animationTimer) / t * Mathf.Deg2Rad);
            SetAlpha(sin_v);

        }
        else
        {
            animationTimer = 0f;
            isInterval = true;
        }
    }

	void SetAlpha(float alpha)
	{
		Color c = new Color(1f, 0f, 0f, alpha);
		foreach (tk2dSlicedSprite variable in sprites)
		{
			variable.color = c;
		}
	}
}
