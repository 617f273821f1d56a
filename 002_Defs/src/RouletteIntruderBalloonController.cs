/*
 * Plays a pop-up animation as a chain of per-frame steps held in act, which Update calls. The
 * balloon first zooms from 0 to 1.1 scale while rotating from 20 to -10 degrees. It then settles
 * back to scale 1 and rotation 0, waits, shrinks to nothing, and finally deactivates its own
 * object and clears act. Play resets the pose and starts the chain. Start only sets the hidden
 * starting pose.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RouletteIntruderBalloonController : MonoBehaviour {

  private readonly float AnimTime = 0.25f;
  private readonly float AnimTimeBounds = 0.10f;
  private readonly float FirstRot = 20.0f;
  private readonly float ZoomScale = 1.10f;
  private readonly float ZoomRot = -10.0f;
  private readonly float WaitTime = 0.28f;
  private readonly float EndActTime = 0.25f;

  private float animTimer;
  private System.Action act;

	// Use this for initialization
	void Start () {
    animTimer = 0;
    transform.localScale = Vector3.zero;
    transform.localRotation = Quaternion.Euler(new Vector3(0, 0, FirstRot));
	}

  public void Play() {
    animTimer = 0;
    transform.localScale = Vector3.zero;
    transform.localRotation = Quaternion.Euler(new Vector3(0, 0, FirstRot));
    UnityUtility.Active(gameObject);
    act = ZoomAndRot;
  }

	// Update is called once per frame
	void Update () {
    if (act != null) act();
	}

  /// <summary>
  /// When ratio reaches 1, the step switches to BoundReturn without applying that frame's pose, so
  /// the last zoom frame shown is just below 1.1.
  /// </summary>
  private void ZoomAndRot() {
    if (animTimer < AnimTime) {
      animTimer += Time.deltaTime;
      float ratio = animTimer / AnimTime;

      if (ratio >= 1.0f) {
        act = BoundReturn;
        animTimer = 0;
      } else {
        float diff = ZoomRot - FirstRot;
        transform.localScale = Vector3.one * ZoomScale * ratio;
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, FirstRot + diff * ratio));
      }
    } else {
      act = BoundReturn;
      animTimer = 0;
    }
  }

  private void BoundReturn() {
    if (animTimer < AnimTime) {
      animTimer += Time.deltaTime;
      float ratio = animTimer / AnimTimeBounds;

      if (ratio >= 1.0f) {
        act = DelayWait;
        animTimer = 0;
      } else {
        // The pose here runs from 1.1 scale and -10 degrees at ratio 0 to 1 scale and 0 degrees as
        // ratio nears 1.
        transform.localScale = Vector3.Lerp(Vector3.one * ZoomScale, Vector3.one, ratio);
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, ZoomRot * (1 - ratio)));
      }
    } else {
      act = DelayWait;
      animTimer = 0;
    }
  }

  private void DelayWait() {
    animTimer += Time.deltaTime;
    // Holds the settled pose for WaitTime (0.28 s) before the shrink starts.
    if (animTimer >= WaitTime) {
      animTimer = 0;
      act = EndAction;
    }
  }

  private void EndAction() {
    animTimer += Time.deltaTime;
    if (animTimer < EndActTime) {
      float ratio = animTimer / EndActTime;
      animTimer += Time.deltaTime;
      transform.localScale = Vector3.one * (1.0f - ratio);
    }

    if (animTimer >= EndActTime) {
      // Clearing act stops Update from calling any step until Play runs again.
      UnityUtility.Deactive(gameObject);
      act = null;
    }
  }

}
