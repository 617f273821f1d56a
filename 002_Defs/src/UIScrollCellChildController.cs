/*
 * Tests whether the current touch position hits this object's BoxCollider. If no camera is
 * assigned, Start picks the nearest ancestor Camera, then the tk2dCamera screen camera, then the
 * tk2dCustomCamera main camera, then Camera.main. IsSelect returns false until Start has found
 * both a collider and a camera.
 */
using UnityEngine;


public class UIScrollCellChildController : MonoBehaviour {
	public Camera viewCamera;
	
	private BoxCollider boxCollider;
	
	
	
	void Start() {
		boxCollider = gameObject.GetComponent<BoxCollider>();
		if(viewCamera == null) {
			Transform parent = transform;
			// Walks up from this transform until it finds a Camera or runs past the root, where
			// parent becomes null.
			while (parent && parent.GetComponent<Camera>() == null) {
				parent = parent.parent;
			}
			
			if (parent && parent.GetComponent<Camera>() != null) {
				viewCamera = parent.GetComponent<Camera>();
			}
			
			if (viewCamera == null && tk2dCamera.Instance) {
				viewCamera = tk2dCamera.Instance.ScreenCamera;
			}
			
			if (viewCamera == null && tk2dCustomCamera.inst) {
				viewCamera = tk2dCustomCamera.inst.mainCamera;
			}
			if (viewCamera == null) {
				viewCamera = Camera.main;
			}
			
		}
		
	}
	
	public bool IsSelect() {
		if(boxCollider == null || viewCamera == null) {
			return false;
		}
		
		Ray ray = viewCamera.ScreenPointToRay(TouchUtility.GetPosition());
		RaycastHit hitInfo;
		// The very large distance means any hit along the ray counts.
		bool colliderHit = boxCollider.Raycast(ray, out hitInfo, 100000000.0f);
		
		if(colliderHit == true)
		{
			return true;
		} 
		
		return false;
	}
	
}
