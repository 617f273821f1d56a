// Stands in for 2D Toolkit's tk2dCamera: the camera a scene has (none here unless one is added), with its Unity camera.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	private static tk2dCamera instance;

	public static tk2dCamera Instance
	{
		get { return instance; }
	}

	public Camera ScreenCamera
	{
		get { return GetComponent<Camera>(); }
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
