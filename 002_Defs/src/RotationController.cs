/*
 * Spins its object about Vector3.back at speed degrees per second. StartRotation activates the
 * object and sets playing, and nothing here clears playing again.
 */
using UnityEngine;

public class RotationController : MonoBehaviour {
    float speed;
    float Speed {
        get {
            return speed;
        }
    }

    bool playing = false;
    public bool Playing {
        get {
            return playing;
        }
    }

    void Awake() {
    }

    void Update() {
        if(playing == false) {
            return;
        }
        // Multiplying accumulates a per-frame angle. For example, a speed of 90 at 60 fps adds 1.5
        // degrees each frame.
        gameObject.transform.localRotation *= Quaternion.AngleAxis(speed * Time.deltaTime, Vector3.back);
    }

    public void StartRotation(float _speed) {
        if(gameObject.activeSelf == false) {
            gameObject.SetActive(true);
        }
        speed = _speed;
        playing = true;
    }
}
