/*
 * Plays a looping rise-and-fade particle on its sprite. StartAnimation picks a random duration,
 * rise, horizontal offset and size and resets the position. Each frame that is not paused,
 * DoAnimation then fades, raises and shrinks the object until the normalized time reaches 1. At
 * that point it schedules another StartAnimation after 0.1 to 0.3 seconds. StopAnimation clears
 * the running flag, so the next frame deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropPawnAuraParticleController : MonoBehaviour
{
    public tk2dSprite sprite;

    private float animTime = 0.4f;

    private Vector3 defaultPos = Vector3.zero;
    private Vector3 defaultScale = Vector3.zero;
    private float moveLength = 32;

    private float animTimer;
    private float offsetx = 0;
    private float offsetSize = 1;
    private bool isAnim = false;
    private bool isPause = false;

    public void Pause(bool flag)
    {
        isPause = flag;
    }

    void Awake()
    {
        defaultPos = transform.localPosition;
        defaultScale = transform.localScale;
    }

    void Update()
    {
        if (isPause)
            return;
        DoAnimation(Time.deltaTime);
    }

    void DoAnimation(float deltaTime)
    {
        if (!isAnim)
        {
            // Once the object is inactive Update no longer runs, so only StartAnimation, which
            // reactivates it, resumes the loop.
            UnityUtility.Deactive(gameObject);
            return;
        }

        UnityUtility.Active(gameObject);

        animTimer += deltaTime;
        var time = animTimer / animTime;
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1 - time);
        // Y is added to the current position, not the default, so the rise accumulates frame by
        // frame; the reset in StartAnimation starts each loop back at the default.
        transform.localPosition = new Vector3(defaultPos.x + offsetx, transform.localPosition.y + time * moveLength, transform.localPosition.z);
        transform.localScale = new Vector3(defaultScale.x * offsetSize * (1 - time), defaultScale.y * offsetSize * (1 - time), defaultScale.z * offsetSize * (1f - time));
        if (time >= 1f)
            Invoke("StartAnimation", Random.Range(0.1f, 0.3f));
    }

    public void StartAnimation()
    {
        UnityUtility.Active(gameObject);
        animTimer = 0;
        isAnim = true;
        transform.localPosition = defaultPos;
        animTime = Random.Range(0.675f, 0.9f);
        moveLength = Random.Range(2f, 4.5f);
        offsetx = Random.Range(-8f, 8f);
        offsetSize = Random.Range(1.5f, 2.25f);
    }

    public void StopAnimation()
    {
        isAnim = false;
    }
}
