/*
 * Shows a loading dialog made of an animation prefab and a message text. Awake loads the prefab
 * from Resources and parents it under this object. Each enable sets a flag so that the next Update
 * plays the animation, and disable stops it. Update copies the stored message into the text mesh
 * every frame, so a value set through Message appears on the next frame.
 */
using UnityEngine;

public class LoadingController : UIDialogViewController
{
	private GameObject animObj = null;
	public GameObject MessageDetail;
	tk2dTextMesh messageText;

	private bool init = false;

	private string message = string.Empty;
	public string Message
	{

		set { message = value; }

	}

	private void OnEnable()
	{
		this.init = true;
	}

	private void OnDisable()
	{
		AnimationController animC = this.animObj.GetComponent<AnimationController>();
		animC.Stop();
	}

	protected string PrefabPath = "Prefabs/Dialogs/Anim/";

	void Awake()
	{
		this.messageText = MessageDetail.GetComponent<tk2dTextMesh>();

		if (this.animObj == null)
		{
			this.animObj = Instantiate(Resources.Load(PrefabPath + "LoadingAnim")) as GameObject;
			this.animObj.transform.parent = base.gameObject.transform;
			this.animObj.transform.localPosition = Vector3.zero;
		}
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{

		if (this.init)
		{
			AnimationController animC = this.animObj.GetComponent<AnimationController>();
			animC.Play();

			this.init = false;
		}


		// Rewritten and committed on every frame, not only when Message changes.
		this.messageText.text = this.message;
		this.messageText.Commit();

		base.Update();
	}

	protected override void Remove()
	{

	}

}
