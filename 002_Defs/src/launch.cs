/*
 * Calls Partytrack.start once when the component starts; Update is empty.
 */
using UnityEngine;

public class launch : MonoBehaviour {
    void Start() {
        Partytrack.start(1,"sample");
    }

    void Update() {
    }
}
