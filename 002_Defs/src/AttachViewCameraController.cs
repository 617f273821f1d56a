using UnityEngine;

/// <summary>
/// 一つのGameObjectが比較的広範囲に表示する物に付けています
/// 一objectごとに、カメラ用のコンポーネントを付けると数が増えてしまうので
/// それをやめて、使われているカメラにAddComponentする
/// </summary>
public class AttachViewCameraController : MonoBehaviour {

	/// <summary>
	/// anchorをつける親（BGならBGのGameObject）
	/// </summary>
	public GameObject UIObject;

	/// <summary>
	/// 付け替え先カメラのタグ
	/// </summary>
	public string CameraTag;
	
	// Use this for initialization
	void Start () {
		// Throws if no object has CameraTag, since the camera is used without a null check.
		GameObject camera = GameObject.FindGameObjectWithTag (CameraTag);

		// このコンポーネントは親のボタンとかに付いているはず4
		// なのでviewCameraの付け替えも
		if (UIObject != null) {
			// UIObject must carry a tk2dUIButton, whose view camera is swapped to the tagged one.
			tk2dUIButton button = UIObject.GetComponent<tk2dUIButton> ();

			Camera viewCamera = camera.GetComponent<Camera> ();
			button.viewCamera = viewCamera;
		}

		// anchorの付け替え
		tk2dCustomCameraAnchor anchor = gameObject.GetComponent<tk2dCustomCameraAnchor> ();
		tk2dCustomCamera viewCamera0 = camera.GetComponent<tk2dCustomCamera> ();
		anchor.tk2dCamera = viewCamera0;
	}
}
