/*
 * Shows one unit card. Build fills the face, attribute, frame and badge sprites from a unit model,
 * and Show plays a three-step entrance, then calls the given handler once. During Show, Update
 * runs the step that keyFrame picks; each step advances keyFrame when its time runs out, and the
 * last one sets the state back to None. The card starts fully transparent and fades in during the
 * first step.
 */
using UnityEngine;

public class ResultUnitCardController : MonoBehaviour {
    public delegate void ResultUnitCardHandler();
    private ResultUnitCardHandler showFinish;

    public GameObject faceObj;
    tk2dCustomSprite faceSprite;
    public GameObject attrObj;
    tk2dCustomSprite attrSprite;

    public GameObject frameObj;
    tk2dCustomSprite frameSprite;

    public GameObject[] detailBadges;
    tk2dSprite[] datailBadgeSprites;

    tk2dBaseSprite[] sprites;

    delegate void AnimationHandler(float deltaTime);

    enum AnimState {
        None,
        Show,
        Hide,
    }
    float[] showAnimationTime;
    float animationTimer;
    int keyFrame;

    AnimState animState;
    // Use this for initialization
    void Awake () {
        faceSprite = faceObj.GetComponent<tk2dCustomSprite>();
        attrSprite = attrObj.GetComponent<tk2dCustomSprite>();
        frameSprite = frameObj.GetComponent<tk2dCustomSprite>();
        if (detailBadges != null) {
            datailBadgeSprites = new tk2dSprite[detailBadges.Length];
            for (int i = 0; i < detailBadges.Length; i++) {
                datailBadgeSprites[i] = detailBadges[i].GetComponent<tk2dSprite>();
            }
        }
        // Inactive children are included (true), so SetAlpha can also reach sprites that are
        // activated later.
        sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>(true);
	}

	// Use this for initialization
	void Start () {
        // Starts invisible so nothing shows before Show runs.
        SetAlpha(0);
    }
	
	// Update is called once per frame
	void Update () {
        AnimationHandler[] handlers = new AnimationHandler[] {
            null,
            ShowAnimation,
            null,
        };
        AnimationHandler handler = handlers[(int)animState];
        if(handler != null) {
            handler(Time.deltaTime);
        }
    }

    void ShowAnimation(float deltaTime) {
        AnimationHandler[] animationHandlers = new AnimationHandler[] {
            ShowAnimation01,
            ShowAnimation02,
            ShowAnimation03,
        };
        AnimationHandler handler = animationHandlers[keyFrame];
        if(handler != null) {
            handler(deltaTime);
        }
    }

    /// <summary>
    /// Over 0.16 s, the width grows from 0 to 1.1, the height from 1 to 1.1, and the card rises
    /// from y 60 to 74 while fading in, all on an ease-out sine. At half time param is about 0.707.
    /// </summary>
    void ShowAnimation01(float deltaTime) {
        animationTimer += deltaTime;

        float tmp_time = showAnimationTime[keyFrame];
        if(animationTimer < tmp_time) {
            float param = Mathf.Sin((90.0f * animationTimer / tmp_time) * Mathf.Deg2Rad);

            float desY = Mathf.Lerp(60.0f, 74.0f, param);
            float desX = Mathf.Lerp(0.0f, 1.1f, param);
            float scale = Mathf.Lerp(1.0f, 1.1f, param);
            gameObject.transform.localScale = new Vector3(desX, scale, 1.0f);
            gameObject.transform.localPosition = new Vector3(0, desY, 0);
            SetAlpha(param);
        } else {
            gameObject.transform.localScale = Vector3.one * 1.1f;
            gameObject.transform.localPosition = new Vector3(0, 74, 0);
            SetAlpha(1.0f);
            animationTimer = 0;
            keyFrame++;
        }
    }

    void ShowAnimation02(float deltaTime) {
        animationTimer += deltaTime;

        float tmp_time = showAnimationTime[keyFrame];
        if (animationTimer < tmp_time) {
            // 1 − sin(90° + 90°·t/T) equals 1 − cos(90°·t/T), an ease-in, so the drop from 74 to 0
            // and the shrink back to scale 1 speed up toward the end of the 0.08 s.
            float param = 1.0f - Mathf.Sin((90.0f + 90.0f * animationTimer / tmp_time) * Mathf.Deg2Rad);

            float desY = Mathf.Lerp(74, 0.0f, param);
            float scale = Mathf.Lerp(1.1f, 1.0f, param);
            gameObject.transform.localScale = Vector3.one * scale;
            gameObject.transform.localPosition = new Vector3(0, desY, 0);
        } else {
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;
            animationTimer = 0;
            keyFrame++;
        }
    }

    void ShowAnimation03(float deltaTime) {
        animationTimer += deltaTime;
        float tmp_time = showAnimationTime[keyFrame];
        if(animationTimer < tmp_time) {
            // A sine over 0–180° makes a 0.1 s hop up to y 18 and back down.
            float param = Mathf.Sin(180.0f * animationTimer / tmp_time * Mathf.Deg2Rad);
            float tmp_desY = Mathf.Lerp(0, 18, param);
            gameObject.transform.localPosition = new Vector3(0, tmp_desY, 0);
        } else {
            gameObject.transform.localPosition = Vector3.zero;
            // Resetting keyFrame to 0 keeps the step-table index in range and readies the card for
            // another Show.
            keyFrame = 0;
            animationTimer = 0;
            animState = AnimState.None;

            if (showFinish != null) {
                // The handler is cleared after the call, so it runs once per Show.
                showFinish();
                showFinish = null;
            }
        }
    }

    private void SetAlpha(float alpha) {
        foreach (tk2dBaseSprite spr in sprites) {
            // Inactive sprites are skipped, so a sprite activated after a fade keeps whatever
            // alpha it had.
            if (spr != null && spr.gameObject.activeInHierarchy) {
                spr.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            }
        }
    }

    public void Build(UnitModel model) {
        model.SetUnitIcon(faceSprite, model.isAwakenDashUnit);
        UnitUtility.SetFrame(frameSprite, model.Master);
        model.SetAttr(attrSprite);
        if (model.HasBadge) {
            if (detailBadges != null) {
                var badges = model.Badges;
                // Badge slots beyond the model's badge count are hidden. Each shown badge takes
                // the frame's current alpha, so a card built while faded out fades evenly.
                for (int i = 0; i < detailBadges.Length; i++) {
                    if (i < badges.Count) {
                        UnityUtility.Active(detailBadges[i]);
                        BadgeModel spriteName = badges[i];
                        BadgeUtility.SetAssetBundleSprite(datailBadgeSprites[i], spriteName.GetSmallIconSpriteName());
                        datailBadgeSprites[i].color = new Color(1.0f, 1.0f, 1.0f, frameSprite.color.a);
                    } else {
                        UnityUtility.Deactive(detailBadges[i]);
                    }
                }
            }
        } else if (detailBadges != null) {
            for (int i = 0; i < detailBadges.Length; i++) {
                UnityUtility.Deactive(detailBadges[i]);
            }
        }
    }

    public void Show(ResultUnitCardHandler m) {
        // Durations in seconds of the three steps, 0.34 s in all.
        showAnimationTime = new float[] { 0.16f, 0.08f, 0.1f };
        showFinish = m;
        animationTimer = 0;
        keyFrame = 0;
        animState = AnimState.Show;
    }
}
