/*
 * Scales this camera's field of view by the screen's aspect ratio relative to the target
 * resolution's.
 */
using UnityEngine;

public class GachaLayer1CameraController : MonoBehaviour
{
	void Start()
	{
		Camera cameraObj = gameObject.GetComponent<Camera>(); 
		
		Vector2 baseResolusion = GameManager.Instance.targetResolution;
		
		Vector2 sc = GameManager.Instance.GetScreen();
		
		float ratio = (sc.y / sc.x) / (baseResolusion.y / baseResolusion.x);
		cameraObj.fieldOfView *= ratio;
	}
}
