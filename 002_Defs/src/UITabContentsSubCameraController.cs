/*
 * At Start, centres this camera inside the parent camera by offsetting it by half the difference
 * of their forced resolutions.
 */
using UnityEngine;

public class UITabContentsSubCameraController : MonoBehaviour {

    public GameObject parentCameraObject;

	// Use this for initialization
	void Start () {
        tk2dCustomCamera parent = parentCameraObject.GetComponent<tk2dCustomCamera>();

        tk2dCustomCamera child = this.gameObject.GetComponent<tk2dCustomCamera>();

        // Example: a parent of 1024x768 and a child of 640x480 give (192, 144, 0).
        this.gameObject.transform.localPosition = new Vector3((parent.forceResolution.x - child.forceResolution.x) / 2.0f
                                                                , (parent.forceResolution.y - child.forceResolution.y) / 2.0f , 0);
	}
}
