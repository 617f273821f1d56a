/*
 * List row that shows a message master entry's content text, with a selection highlight whose
 * on/off state is the highlight object's own active flag.
 */
using UnityEngine;

public class MessageListItemController : MonoBehaviour {
	[SerializeField] private UIShadowTextController label;
	[SerializeField] private GameObject selectedObj;

	private MpMsgMasterModel model;
	public MpMsgMasterModel Model {get {return this.model;}}

    public bool Selected {
        get {
            return this.selectedObj.activeSelf;
        }
        set {
            this.selectedObj.SetActive(value);
        }
    }

	/// <summary>
	/// Keeps the model so callers can read the selected entry back through Model.
	/// </summary>
	public void Setup(MpMsgMasterModel model_)
	{
		model = model_;
		UnityUtility.SetText(label, model.content);
	}
}
