/*
 * Pulses the attached sprite in a one-second loop. It grows from scale 1 to 1.8, and its alpha
 * rises from 78/255 to full in the first quarter second, then fades. The timing fields are static
 * and shared by every instance; onUpdate lets only the first Update of a frame advance them, and
 * LateUpdate re-arms it.
 */
using UnityEngine;

public class AbilityBuffMainEffectController : MonoBehaviour
{

    static float animTimer = 0f;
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
                    // Lerp clamps t, so alpha stays at 1 until 1/3 s and then falls to 1/3 by 1 s.
                    alpha = Mathf.Lerp(1f, 0f, (animTimer - (1.0f / 3.0f)));
                }
            }
            else {
                alpha = 78f / 255f;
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
