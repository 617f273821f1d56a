/*
 * Drives one of 24 lights on a ring. Each frame it runs the current action, advances a base-colour
 * index and a flash index every chainSpeed + 1 frames, and applies both colours. Each index stops
 * at its last colour. Flash restarts a light's flash. When the flash index first reaches 1, the
 * light calls Flash on its before neighbour, so a flash travels around the linked ring. Blink
 * switches to a timed sine that sets both indices directly.
 */
using UnityEngine;

public class RouletteLightController : MonoBehaviour {
  public static readonly int LIGHTS_NUM = 24;

  private System.Action action;

  public tk2dCustomSprite basesp;
  public tk2dCustomSprite flashsp;

  /// <summary>
  /// 再生速度を定義します。
  /// 大きくすると、再生速度が遅くなります。
  /// </summary>
  private int chainSpeed = 2;
  /// <summary>
  /// The components are written on the 0-255 scale and divided by 255 to give 0-1 colours.
  /// </summary>
  private Color[] bgcol = new Color[] {
      new Color(253, 255, 184, 255)/ 255,
      new Color(251, 255, 112, 255) / 255,
      new Color(246, 254, 1 , 255) / 255,
      new Color(255, 126, 0, 255) / 255,
      new Color(255, 198, 0, 255) / 255,
      new Color(255, 168, 0, 255) / 255,
      new Color(255, 120, 0, 255) / 255,
    };

  private Color[] flashcol = new Color[] {
      new Color(0.9647059f, 0.99607843f, 0, 1.0f),
      new Color(0.9647059f, 0.99607843f, 0, 0.8f),
      new Color(0.9647059f, 0.99607843f, 0, 0.6f),
      new Color(0.9647059f, 0.99607843f, 0, 0f),
    };

  private RouletteLightController before;
  private RouletteLightController next;

  private float timer;

  private int bgcounter;
  private int bgindex;
  private int flashcounter;
  private int flashindex;

  void UpdateCounter() {
    // With chainSpeed 2, a counter goes 1, 2, 3 and resets on 3, so each index advances once every
    // 3 frames.
    bgcounter++;
    flashcounter++;

    if (bgcounter > chainSpeed) {
      bgcounter = 0;
      bgindex++;
    }

    if (flashcounter > chainSpeed) {
      flashcounter = 0;
      flashindex++;
      // Reaching flash index 1 passes the flash to the before light, so each light starts its
      // neighbour 3 frames after its own flash.
      if (flashindex == 1) {
        if (before != null) {
          before.Flash();
        }
      }
    }

    // Indices stop at the last colour. For the flash list, that colour has alpha 0.
    if (bgindex >= bgcol.Length) {
      bgindex = bgcol.Length - 1;
    }
    if (flashindex >= flashcol.Length) {
      flashindex = flashcol.Length - 1;
    }
  }

  void UpdateColor() {
    basesp.color = bgcol[bgindex];
    flashsp.color = flashcol[flashindex];
  }

  // Use this for initialization
  void Start() {
  }

  // Update is called once per frame
  void Update() {
    // UpdateCounter and UpdateColor run after the action every frame, whatever the action is.
    if (action != null) action();

    UpdateCounter();
    UpdateColor();
  }

  private void WaitingUpdate() {
  }

  private void BlinkUpdate() {
    timer += Time.deltaTime;
    // The sine completes half a turn every 0.5 s. It lights from 0 to 1 and back over the first
    // 0.5 s; after that it is negative and Lerp clamps it to 0. The maximum values 6.9 and 3.9
    // truncate to the last valid indices, 6 and 3.
    float rad = 180f * timer / 0.5f;
    rad *= Mathf.Deg2Rad;

    float ratio = Mathf.Sin(rad);
    float fbg = Mathf.Lerp(0, bgcol.Length - 0.1f, ratio);
    float fflb = Mathf.Lerp(0, flashcol.Length - 0.1f, ratio);
    bgindex = (int)fbg;
    flashindex = (int)fflb;
    UpdateColor();
  }

  public void Setup(int idx) {
    const float radius = 236.0f;
    action = WaitingUpdate;
    // Light idx sits at idx * 15 degrees on a circle of radius 236.
    transform.localPosition = new Vector3(Mathf.Cos(Mathf.Deg2Rad * (360.0f / LIGHTS_NUM) * idx) * radius,
                                           Mathf.Sin(Mathf.Deg2Rad * (360.0f / LIGHTS_NUM) * idx) * radius,
                                           0);
    ResetFlash();
  }

  public void Link(RouletteLightController beforeLight, RouletteLightController nextLight) {
    before = beforeLight;
    next = nextLight;
  }

  public void Unlink() {
    before = null;
    next = null;
  }

  public void Flash() {
    flashcounter = 0;
    flashindex = 0;
  }

  public void ResetFlash() {
    bgcounter = 0;
    // Resetting puts the base colour at its last entry and the flash at alpha 0, as if a flash had
    // just finished.
    bgindex = bgcol.Length - 1;
    flashcounter = 0;
    flashindex = flashcol.Length - 1;
  }

  public void Blink() {
    action = BlinkUpdate;
    timer = 0;
  }
}
