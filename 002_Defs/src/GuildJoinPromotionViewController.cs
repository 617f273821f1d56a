/*
 * Fills three tk2d text meshes with guild-join promotion strings from StringUtility. Awake caches
 * each mesh from its assigned GameObject, so Build must run after Awake, and each SetText is
 * followed by Commit so the new text reaches the rendered mesh.
 */
using UnityEngine;

public class GuildJoinPromotionViewController : MonoBehaviour {

	private const string TAG = "GuildJoinPromotionViewController";

	public GameObject label1Obj;
	private tk2dTextMesh label1;

	public GameObject label2Obj;
	private tk2dTextMesh label2;

	public GameObject label3Obj;
	private tk2dTextMesh label3;

	private void Awake() {
		label1 = label1Obj.GetComponent<tk2dTextMesh>();
		label2 = label2Obj.GetComponent<tk2dTextMesh>();
		label3 = label3Obj.GetComponent<tk2dTextMesh>();
	}

	public void Build() {
		UnityUtility.SetText(label1, StringUtility.Dialogs.GuildJoinPromotion.LABEL1);
		label1.Commit();
		UnityUtility.SetText(label2, StringUtility.Dialogs.GuildJoinPromotion.LABEL2);
		label2.Commit();
		UnityUtility.SetText(label3, StringUtility.Dialogs.GuildJoinPromotion.LABEL3);
		label3.Commit();
	}
}
