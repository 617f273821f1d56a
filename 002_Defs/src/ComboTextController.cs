/*
 * Shows the running combo number, sometimes with a plus sprite that pops in first. After a short
 * delay the displayed number is rolled to the new total with a pulse, and then the whole label
 * grows and fades before GameFactory destroys it. SetCombo is the entry point: it sets text and
 * scale, arms the plus and count-up timers, and restarts the hide countdown. Each Update runs the
 * count-up pulse, the plus pop-in, the hide countdown and then the count-up delay. The Setup
 * callback fires once, just before the fade starts.
 */
using System;
using UnityEngine;

/// <summary>
/// つながったくん
/// </summary>
public class ComboTextController : GameTextController
{
    private RainbowTextController[] rTexts;

    public GameObject numObj;
    private RainbowTextController numText;

    public GameObject plusObj;
    private tk2dSprite plusSprite;
    private Vector3 plusPos = Vector3.zero;

    public GameObject effectRoot;

    /// <summary>
    /// Optional callback given to Setup. HideAnimation calls it at most once and then clears it.
    /// </summary>
    private System.Action whenHide;

    private float hideInterval;
    private readonly float hideIntervalTime = 0.6f;
    private bool isHideAnimation;

    private bool isPlusAnimation;
    private float plusAnimationTimer;
    private const float plusAnimationTime = 0.1f;

    private bool isCountUp;
    private float countUpInterval;
    private const float countUpIntervalime = 0.2f;

    private float fadeOutTimer;
    private float fadeOutTime = 0.3f;

    private float startSize;

    private int sizeMaxCombo = 14;
    private readonly float minSize = 0.6f;
    private readonly float maxSize = 1.1f;

    private int finalCombo;

    private bool isCountUpAnimation;
    private float countUpAnimationTimer;

    private float countUpAnimationTime = 0.2f;


    void Awake()
    {
        rTexts = base.gameObject.GetComponentsInChildren<RainbowTextController>();
        numText = numObj.GetComponent<RainbowTextController>();

        plusSprite = plusObj.GetComponent<tk2dSprite>();
        plusPos = plusObj.transform.localPosition;
        UnityUtility.Deactive(plusObj);
    }

    // Use this for initialization
    void Start()
    {

    }

    public void Setup(System.Action _whenHide)
    {
        whenHide = _whenHide;
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;

        CountUpAnimation(deltaTime);
        PlusAnimation(deltaTime);
        HideAnimation(deltaTime);

        if (!isCountUp)
        {
            return;
        }

        countUpInterval += deltaTime;

        if (countUpInterval > countUpIntervalime)
        {
            isCountUp = false;

            StartCountUp();
        }
    }

    private void HideAnimation(float deltaTime)
    {
        if (!isHideAnimation)
        {
            return;
        }

        hideInterval += deltaTime;

        // The label holds unchanged for 0.6 s. After that the callback fires and the 0.3 s
        // fade-out runs.
        if (hideInterval > hideIntervalTime)
        {
            // Updateから生成処理を呼び出す
            if (whenHide != null)
            {
                whenHide();
                whenHide = null;
            }

            fadeOutTimer += Time.deltaTime;

            // フェードアウトの時間が終わらなかったら
            if (fadeOutTimer < fadeOutTime)
            {
                float t = Mathf.Sin(90f * fadeOutTimer / fadeOutTime * Mathf.Deg2Rad);

                // Example: with startSize 1.1 and 0.15 s into the fade, t = sin 45° ≈ 0.707, so
                // the scale is about 2.66 and alpha about 0.29.
                float size = Mathf.Lerp(startSize, startSize * 3f, t);
                float alpha = Mathf.Lerp(1.0f, 0.0f, t);

                gameObject.transform.localScale = Vector3.one * size;
                SetAlpha(alpha);

                return;
            }

            fadeOutTimer = 0;
            hideInterval = 0;
            this.isHideAnimation = false;
            // Alpha is restored to 1, so the label is opaque when it is handed to DestroyGameText.
            SetAlpha(1.0f);

            GameFactory.Instance.DestroyGameText(this.gameObject);
        }
    }

    public override void Build(int prm)
    {

    }

    public void SetCombo(int combo, int plusCnt, int buffCombo)
    {
        // コンボ数を増やす
        if (plusCnt > 0
            && combo + buffCombo > 0
            )
        {
            // A plus appears only when there is something to add and the total is above zero.
            // Otherwise the plus is hidden and any pending count-up is cancelled.
            UnityUtility.Active(plusObj);
            plusObj.transform.localPosition = this.plusPos;

            GameObject effect = GameFactory.Instance.CreateEffect(GameEffect.ComboCountUp);
            effect.transform.position = new Vector3(plusObj.transform.position.x, plusObj.transform.position.y, plusObj.transform.position.z + 10.0f);
            UnityUtility.Active(effect, true);
            effect.GetComponent<ParticleSystem>().Play();

            // Picks the plus sprite by count, so plusCnt 3 selects attack_up03.
            plusSprite.spriteId = plusSprite.GetSpriteIdByName(string.Format("attack_up{0:D2}", plusCnt));

            // Starts the plus at alpha 0.2, the value PlusAnimation fades up from.
            plusSprite.color = new Color(1, 1, 1, countUpIntervalime);

            plusAnimationTimer = 0.0f;
            isPlusAnimation = true;

            isCountUp = true;
            countUpInterval = 0.0f;
        }
        else
        {
            UnityUtility.Deactive(plusObj);

            isCountUp = false;
            countUpInterval = 0.0f;
        }

        int sumCombo = combo + buffCombo;

        sumCombo = sumCombo < 0 ? 0 : sumCombo;

        finalCombo = sumCombo;

        // The text changes at once only when there is no plus. With a plus, the new total waits
        // for StartCountUp about 0.2 s later, but the scale is still updated now.
        SetComboText(sumCombo, (plusCnt < 1));

        // Every call restarts the 0.6 s hide countdown.
        this.isHideAnimation = true;
        hideInterval = 0.0f;
    }

    private void SetComboText(int combo, bool setText)
    {
        if (setText) {
            for (int i = 0; i < rTexts.Length; ++i)
            {
                rTexts[i].SetText(string.Format("{0:D1}", combo));
            }

            // Each multiple of four triggers a milestone effect. For example, combo 8 gives count
            // 2 and asks the factory for effect index 1.
            int count = combo / 4;
            int mod = combo % 4;
            if (count > 0 && mod == 0)
            {
                GameObject effectObj = GameFactory.Instance.CreateComboEffect(count - 1);
                if (effectObj != null)
                {
                    UnityUtility.Active(effectObj);
                    effectObj.transform.parent = effectRoot.transform;
                    effectObj.transform.localPosition = Vector3.zero;
                    EffectController effect = effectObj.GetComponent<EffectController>();
                    effect.Play();
                }
            }
        }


        int sizeCombo = Mathf.Min(combo,sizeMaxCombo);

        // Scale rises linearly from 0.6 at combo 1 to 1.1 at combo 14. Combo 7 gives 0.6 + 0.5 ×
        // 6/13 ≈ 0.83, and combo 0 stays at 0.6 because Mathf.Lerp clamps t.
        float size = Mathf.Lerp(minSize,maxSize, (float)(sizeCombo - 1) / (sizeMaxCombo - 1));

        gameObject.transform.localScale = Vector3.one * size;
        startSize = size;
    }

    private void PlusAnimation(float deltaTime)
    {
        if(!isPlusAnimation)
        {
            return;
        }

        plusAnimationTimer += deltaTime;

        if (plusAnimationTimer < plusAnimationTime)
        {
            // Over 0.1 s the plus shrinks linearly from double size to normal while alpha rises
            // from 0.2 to 1. Halfway through, the scale is 1.5 and alpha 0.6.
            float size = Mathf.Lerp(2.0f, 1.0f, plusAnimationTimer / plusAnimationTime);
            float alpha = Mathf.Lerp(countUpIntervalime, 1.0f, plusAnimationTimer / plusAnimationTime);

            plusSprite.color = new Color(1, 1, 1, alpha);
            plusSprite.scale = Vector3.one * size;
        }
        else
        {
            FinishPlusAnimation();
        }
    }

    //出没マジックの演出処理が終了したときのメソッドです
    private void FinishPlusAnimation()
    {
        plusSprite.color = Color.white;
        plusSprite.scale = Vector3.one;

        isPlusAnimation = false;
        plusAnimationTimer = 0.0f;
    }


    private void CountUpAnimation(float deltaTime)
    {
        if(!isCountUpAnimation)
        {
            return;
        }

        countUpAnimationTimer += deltaTime;

        if (countUpAnimationTimer < countUpAnimationTime)
        {
            // A sine over 0–180° rises and falls, so the number pulses from scale 1 up to 2 at 0.1
            // s and back to 1 at 0.2 s.
            float t = Mathf.Sin(180f * countUpAnimationTimer / countUpAnimationTime * Mathf.Deg2Rad);
            float sizeCombo = Mathf.Lerp(1.0f, 2.0f, t);

            numText.SetScale(sizeCombo);

            // At the same time the plus slides 50 units left of its stored position and fades out
            // linearly.
            plusObj.transform.localPosition = new Vector3(plusPos.x - Mathf.Lerp(0.0f, 50.0f, countUpAnimationTimer / countUpAnimationTime), plusPos.y, plusPos.z);
            plusSprite.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(1.0f, 0.0f, countUpAnimationTimer / countUpAnimationTime));
        }
        else
        {
            UnityUtility.Deactive(plusObj);

            numText.SetScale(1.0f);

            countUpAnimationTimer = 0;
            isCountUpAnimation = false;
        }
    }

    private void StartCountUp()
    {
        // While a pulse is running this does nothing, and the text update below is skipped as
        // well.
        if(isCountUpAnimation)
        {
            return;
        }

        SetComboText(finalCombo, true);
        
        // Restarts the hide countdown, so the label stays up for 0.6 s after the new total
        // appears.
        isHideAnimation = true;
        hideInterval = 0.0f;

        countUpAnimationTimer = 0.0f;
        isCountUpAnimation = true;
    }

    private void SetAlpha(float alpha)
    {
        for (int i = 0; i < rTexts.Length; ++i)
        {
            rTexts[i].SetAlpha(alpha);
        }

        if(plusObj.activeSelf)
        {
            plusSprite.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }
    }
}
