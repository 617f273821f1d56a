/*
 * Runs the same shared one-second pulse as the main buff effect, on its own static fields,
 * starting half a second behind. While the timer is negative, Update draws the sprite fully
 * transparent. When a cycle ends the timer wraps to 0, so the offset delays only the first cycle.
 * onUpdate and LateUpdate keep the timer to one step per frame.
 */
using UnityEngine;

public class AbilityBuffSubEffectController : MonoBehaviour
{

    static float animTimer = -0.5f;
    static readonly float animTime = 1f;
    static bool onUpdate = true;

    static float alpha = 78f / 255f;
    static float scale = 1f;

    tk2dSprite sprite;


    // Use this for initialization
    void Start()
    {
        sprite = this.gameObject.GetComponent<tk2dSprite>();
    }

    // Update is called once per frame
    void Update()
    {
        if (animTimer < 0f) {
            sprite.color = new Color(0f, 0f, 0f, 0f);
        }
        else {
            sprite.color = Color.white * alpha;
            sprite.scale = Vector3.one * scale;
        }

        if (onUpdate) {

            animTimer += Time.deltaTime;

            if (animTimer < animTime) {
                scale = Mathf.Lerp(1.0f, 1.8f, (animTimer / animTime));

                if (animTimer < 0.25f) {
                    alpha = Mathf.Lerp(78f / 255f, 1f, (animTimer / 0.25f));
                }
                else {
                    alpha = Mathf.Lerp(1f, 0f, (animTimer - (1.0f/3.0f)));
                }
            }
            else {
                alpha = 78f/255f;
                scale = 1f;
                animTimer = 0f;
            }
            onUpdate = false;
        }

    }

    void LateUpdate()
    {
        onUpdate = true;
    }

}
