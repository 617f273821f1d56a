/*
 * Fills one achievement panel: Setup writes the title and the value string into its two shadow
 * text labels.
 */
using UnityEngine;

public class EtcUserAchievementPanelController : MonoBehaviour
{
	#region SerializeField

	[SerializeField]
	private UIShadowTextController title;

	[SerializeField]
	private UIShadowTextController explain;

	#endregion

	private void Start()
	{}

	private void Update()
	{}

	public void Setup(string _title, string _val)
	{
        // UIの設定
        UnityUtility.SetText(this.title, _title);
        UnityUtility.SetText(this.explain, _val);
	}
}
