/*
 * Plays a repeating stroke on two groups of marks. The first LeaderSkillNumMax sprites form one
 * group, the next LeaderSkillNumMax the other, and each group counts its active sprites from the
 * start up to the first inactive one. As in the blink script, a static counter shared by all
 * instances advances once per frame and wraps at 1 second, and ResetCounter restarts the shared
 * phase. In LateUpdate each instance sets each counted sprite's alpha from that counter, with a
 * staggered delay for each. It also moves the whole object up across the cycle.
 */
using UnityEngine;

public class PtAssistMarkBlinker : MonoBehaviour
{
    private static readonly float StrokeDistance = 25f;  // ストロークの縦幅.

    private static readonly float TotalTime = 1.0f;  // ストロークアニメーションの周期.
    /// <summary>
    /// With a 1 second cycle each sprite fades for 0.1 s, starts 0.2 s after its neighbour and is
    /// visible for 0.6 s in all.
    /// </summary>
    private static readonly float FadeTime = TotalTime * 0.1f;  // 透明度変化にかける時間.
    private static readonly float DelayTime = TotalTime * 0.2f; // スプライトごとの遅延時間.
    private static readonly float AppearTime = TotalTime * 0.6f; // 各スプライトの表示時間.

    [SerializeField]
    private GameObject[] spriteObjs;
    /// <summary>
    /// Indexed up to twice LeaderSkillNumMax minus one, so spriteObjs has to hold both groups.
    /// </summary>
    private tk2dSprite[] sprites;     // スプライトクラス

    private static float counter = 0f;  // ストロークすべき時間を保持するカウンタ
    private static bool updated = false;   // 1フレームにこのスクリプトが複数回updateを実行してしまわないように、フラグで制御

    /// <summary>
    /// ストローク制御用のカウンタを初期化.
    /// 複数箇所でストローク表記を行う際に、アニメーションを同期させるために使用.
    /// </summary>
    public static void ResetCounter()
    {
        counter = 0f;
    }


    private void Awake()
    {
        sprites = new tk2dSprite[spriteObjs.Length];
        for (int i = 0; i < spriteObjs.Length; i++)
        {
            sprites[i] = spriteObjs[i].GetComponent<tk2dSprite>();
        }
    }

    private void Update()
    {
        if (!updated)
        {
            updated = true;
            counter += Time.deltaTime;
            if (TotalTime <= counter)
            {   // 点滅周期を超えたら、うまくループするように0に戻す.
                counter -= TotalTime;
            }
        }
    }

    /// <summary>
    /// 現在のカウンタから透明度をセットする.
    /// </summary>
    /// <param name="val"></param>
    private void SetBlink(float val)
    {
        int advice = 0;
        for(int i = 0; i < GameUtility.LeaderSkillNumMax; i++)
        {
            // Counting stops at the first inactive sprite, so an active sprite after a gap is not
            // counted.
            if (! sprites[i].gameObject.activeSelf)
            {
                break;
            }
            advice++;
        }
        int rare = 0;
        for (int i = 0; i < GameUtility.LeaderSkillNumMax; i++)
        {
            if (!sprites[GameUtility.LeaderSkillNumMax + i].gameObject.activeSelf)
            {   // 繰り返し中断するためにbreakを使用する.
                break;
            }
            rare++;
        }

        // ストローク値に応じて透明度を変化.
        for (int i = 0; i < sprites.Length; i++)
        {
            bool isRareLsSp = i >= GameUtility.LeaderSkillNumMax;
            int getNum = isRareLsSp ? rare : advice;
            int idx = i % GameUtility.LeaderSkillNumMax;
            // Sprites past the counted number in their group are skipped, so their alpha stays as
            // it was.
            if (getNum <= idx) continue;

            // This reduces to getNum - idx - 1, so the last active sprite in a group has delay
            // order 0 and appears first.
            int displayIdx = GameUtility.LeaderSkillNumMax - idx - 1 - (GameUtility.LeaderSkillNumMax - getNum);
            // Each slot a group lacks adds half a delay step, 0.1 s. With all slots active, sprite
            // idx starts at (LeaderSkillNumMax - 1 - idx) × 0.2 s.
            float delay = displayIdx * DelayTime + (DelayTime * (GameUtility.LeaderSkillNumMax - getNum)) / 2.0f;

            if (val < delay)
            {   // 遅延から時間が経っていない場合. 透明.
                SetSpriteAlpha(i, 0);
            }
            else if (val < delay + FadeTime)
            {   // 遅延時間を過ぎ、透過時間中. 徐々に出す.
                SetSpriteAlpha(i, (val - delay) / FadeTime);
            }
            else
            {
                // With delay 0.2 the sprite is clear before 0.2, fades in until 0.3, stays opaque
                // until 0.7, fades out until 0.8 and is clear after that.
                float fade_end = delay + AppearTime;
                if (val < fade_end - FadeTime)
                {   // 遅延時間 + ストローク時間を過ぎていない場合. 不透明.
                    SetSpriteAlpha(i, 1);
                }
                else if (val < fade_end)
                {   // ストローク時間を過ぎ、透明化中.
                    SetSpriteAlpha(i, (fade_end - val) / FadeTime);
                }
                else
                {   // 表示時間を過ぎている場合. 透明.
                    SetSpriteAlpha(i, 0);
                }
            }
        }
    }

    /// <summary>
    /// スプライトの透明度をセットする.
    /// </summary>
    /// <param name="idx">対象スプライトの配列番号</param>
    /// <param name="alpha">透明度</param>
    private void SetSpriteAlpha(int idx, float alpha)
    {
        var c = sprites[idx].color;
        c.a = alpha;
        sprites[idx].color = c;
    }

    private void LateUpdate()
    {
        updated = false;
        SetBlink(counter);

        // 現在の描写位置をローカル座標Y軸からセットする.
        transform.SetLocalPositionY(-1f * (StrokeDistance / 2.0f) + counter * StrokeDistance);
    }
}
