/*
 * Animates localScale between two vectors over a duration on an ease-out sine curve, then snaps to
 * the end value, clears Playing and calls whenEnd. StartScaleIn grows from a given scale to the
 * current one, StartScaleOut goes from the current scale to a given one, and StartScaling takes
 * both ends. Each first activates the object and then starts the ScaleChange coroutine. Because
 * fromScale and targetScale are shared fields, starting another animation also changes the values
 * a running coroutine reads.
 */
using UnityEngine;
using System.Collections;
using System;

public class ScaleController : MonoBehaviour {
    bool playing = false;
    Vector3 fromScale = Vector3.one;
    Vector3 targetScale = Vector3.one;

    public bool Playing {
        get {
            return playing;
        }
    }

    void Awake() {
    }

    public void StartScaleIn(Vector3 _fromScale, float duration, Action whenEnd) {
        // Unity cannot start a coroutine on an inactive object, so the object is activated first.
        if(gameObject.activeSelf == false) {
            gameObject.SetActive(true);
        }
        this.targetScale = gameObject.transform.localScale;
        this.fromScale = _fromScale;
        playing = true;
        StartCoroutine(ScaleChange(duration, whenEnd));
    }

    public void StartScaleOut(Vector3 _toScale, float duration, Action whenEnd) {
        if(gameObject.activeSelf == false) {
            gameObject.SetActive(true);
        }
        this.fromScale = gameObject.transform.localScale;
        this.targetScale = _toScale;
        playing = true;
        StartCoroutine(ScaleChange(duration, whenEnd));
    }

    public void StartScaling(Vector3 _fromScale, Vector3 _toScale, float duration, Action whenEnd) {
        if(gameObject.activeSelf == false) {
            gameObject.SetActive(true);
        }
        this.targetScale = _toScale;
        this.fromScale = _fromScale;
        playing = true;
        StartCoroutine(ScaleChange(duration, whenEnd));
    }

    IEnumerator ScaleChange(float duration, Action whenEnd) {
        float time = 0f;
        // The start value is applied before the first yield, so no frame shows the old scale.
        this.gameObject.transform.localScale = fromScale;
        while(true) {
            yield return null;
            // Clamping time means a duration of 0 or less finishes on the first frame and never
            // divides by zero.
            time = Mathf.Min(time + Time.deltaTime, duration);
            if(duration <= time) {
                this.gameObject.transform.localScale = targetScale;
                playing = false;
                if(whenEnd != null) { whenEnd(); }
                yield break;
            }
            float rate = time / duration;
            // The sine eases out. Halfway, rate 0.5 gives about 0.707, so the scale is already
            // about 71% of the way to the target.
            float val = Mathf.Sin(rate * Mathf.PI / 2f);
            this.gameObject.transform.localScale = fromScale * (1f - val) + targetScale * val;
        }
    }
}
