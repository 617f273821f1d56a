using UnityEngine;

/// <summary>
/// Sets the displayed player name.
/// </summary>
public class MenuNameController : MonoBehaviour {
	public GameObject NameObject;

	UIShadowTextController nameText;

	// Use this for initialization
	void Awake () {
		nameText = NameObject.GetComponent<UIShadowTextController>();
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetUserName(string name = "unknown")
	{
		nameText.Text = name;
	}
}
